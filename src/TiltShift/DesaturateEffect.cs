using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace TiltShift
{
    // Blends the picture toward gray: Saturation 1 leaves it as it is, 0 makes it gray
    public class DesaturateEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(DesaturateEffect), 0);
        /// <summary>
        /// Saturation goes to shader constant register c0, which must match the register
        /// Desaturate.ps reads.
        /// </summary>
        public static readonly DependencyProperty SaturationProperty =
            DependencyProperty.Register("Saturation", typeof(double), typeof(DesaturateEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(0)));

        public DesaturateEffect()
        {
            // Load the compiled pixel shader from the resources
            PixelShader = new PixelShader();
            PixelShader.UriSource = new Uri("pack://application:,,,/TiltShift;component/Shaders/Desaturate.ps");

            // Push the input and the default Saturation once, since callbacks fire only when a
            // value changes.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(SaturationProperty);
        }

        public double Saturation
        {
            get { return (double)GetValue(SaturationProperty); }
            set { SetValue(SaturationProperty, value); }
        }
    }
}
