/*
 * Wraps a compiled pixel shader as a WPF effect with one input sampler and four double parameters.
 * Each parameter feeds its own shader constant register, 0 to 3 in declaration order. The
 * constructor loads the shader and then pushes every current value, so the defaults reach the
 * shader before any property changes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace TiltShift
{
    // Brightens the picture toward white: BloomIntensity 0 with the rest at 1 leaves it as it is
    public class BloomEffect : ShaderEffect
    {
        /// <summary>
        /// Sampler register 0; when the effect is applied, WPF fills it with the element's rendered
        /// output.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(BloomEffect), 0);
        /// <summary>
        /// The metadata callback copies each new value into register c0; the register numbers must
        /// match the ones the shader reads.
        /// </summary>
        public static readonly DependencyProperty BloomIntensityProperty =
            DependencyProperty.Register("BloomIntensity", typeof(double), typeof(BloomEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty BaseIntensityProperty =
            DependencyProperty.Register("BaseIntensity", typeof(double), typeof(BloomEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty BloomSaturationProperty =
            DependencyProperty.Register("BloomSaturation", typeof(double), typeof(BloomEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(2)));
        public static readonly DependencyProperty BaseSaturationProperty =
            DependencyProperty.Register("BaseSaturation", typeof(double), typeof(BloomEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(3)));

        public BloomEffect()
        {
            // Load the compiled pixel shader from the resources
            PixelShader = new PixelShader();
            // Resolves the resource inside the TiltShift assembly, so Shaders/Bloom.ps must be
            // built into it as a resource.
            PixelShader.UriSource = new Uri("pack://application:,,,/TiltShift;component/Shaders/Bloom.ps");

            // The constant callbacks fire only on a change, so these calls send the defaults (0,
            // 1, 1, 1) to the shader.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(BloomIntensityProperty);
            UpdateShaderValue(BaseIntensityProperty);
            UpdateShaderValue(BloomSaturationProperty);
            UpdateShaderValue(BaseSaturationProperty);
        }

        /// <summary>
        /// Setting this goes through the dependency property, so the callback updates register c0
        /// as well.
        /// </summary>
        public double BloomIntensity
        {
            get { return (double)GetValue(BloomIntensityProperty); }
            set { SetValue(BloomIntensityProperty, value); }
        }

        public double BaseIntensity
        {
            get { return (double)GetValue(BaseIntensityProperty); }
            set { SetValue(BaseIntensityProperty, value); }
        }

        public double BloomSaturation
        {
            get { return (double)GetValue(BloomSaturationProperty); }
            set { SetValue(BloomSaturationProperty, value); }
        }

        public double BaseSaturation
        {
            get { return (double)GetValue(BaseSaturationProperty); }
            set { SetValue(BaseSaturationProperty, value); }
        }
    }
}
