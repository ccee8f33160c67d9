/*
 * Loads one photo, shows it through the main window's render layers and turns it into a tilt-shift
 * picture that can be saved. A dropped or chosen file first goes to a direct BitmapImage decode. A
 * .MOS file, or one that decode cannot read, goes to a single BackgroundWorker that decodes it
 * with RawImage and hands back a frozen BitmapImage. Either path ends in InitEffect, which fills
 * imgRenderBack and imgRenderFront, resets the sliders and builds the mask for the mode picked in
 * comboTiltShiftEffect (0 horizontal band, 1 vertical band, 2 radial spot). The blur, saturation
 * and brightness sliders set effects on the back image, the whole renderGrid and the front image;
 * the mask sits on gridFront. Marker rectangles over the preview are recomputed whenever the mask
 * or the preview size changes, and saving renders renderGrid to a bitmap file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using LibRawWrapper;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Shell;


namespace TiltShift
{
    public partial class ucEffectPanel : UserControl
    {
        /// <summary>
        /// Render targets live on the main window: imgRenderBack, imgRenderFront, gridFront,
        /// renderGrid and txtStatus. The application's main window must be a MainWindow and already
        /// set when this control is built.
        /// </summary>
        MainWindow mainWindow;

        /// <summary>
        /// Path of the current file. The worker reads it on its own thread when a decode starts,
        /// and the completion handler reads it again to reload a file picked while an older decode
        /// was still running.
        /// </summary>
        String sInputImage;
        /// <summary>
        /// Decoded picture, or null while loading or after a failed load. InitEffect,
        /// btnSave_Click, btnReset_Click and UserControl_SizeChanged all use null to mean no image.
        /// </summary>
        BitmapImage inputImage;
        /// <summary>
        /// Has three parts: a description, the pattern list, and a catch-all (*.*) entry. Grid_Drop
        /// also uses the whole string as a plain substring search for a dropped file's extension,
        /// so any extension text found anywhere in it passes.
        /// </summary>
        private String sFileFilter = @"*.bmp, *.jpg, *.jpeg, *.png, *.tif, *.tiff, *.jxr, *.hdp, *.wdp, *.wmp, *.3fr, *.ari, *.arw, *.bay, *.crw, *.cr2, *.cap, *.dcs, *.dcr, *.dng, *.drf, *.eip, *.erf, *.fff, *.iiq, *.k25, *.kdc, *.mdc, *.mef, *.mfw, *.mos, *.mrw, *.nef, *.nrw, *.obm, *.orf, *.pef, *.ptx, *.pxn, *.r3d, *.raf, *.raw, *.rwl, *.rw2, *.rwz, *.sr2, *.srf, *.srw, *.x3f|*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.jxr;*.hdp;*.wdp;*.wmp;*.3fr;*.ari;*.arw;*.bay;*.crw;*.cr2;*.cap;*.dcs;*.dcr;*.dng;*.drf;*.eip;*.erf;*.fff;*.iiq;*.k25;*.kdc;*.mdc;*.mef;*.mfw;*.mos;*.mrw;*.nef;*.nrw;*.obm;*.orf;*.pef;*.ptx;*.pxn;*.r3d;*.raf;*.raw;*.rwl;*.rw2;*.rwz;*.sr2;*.srf;*.srw;*.x3f|(*.*)|*.*";

        /// <summary>
        /// One worker for all raw decodes, so at most one decode runs at a time. AddFile does not
        /// start a second decode while it is busy.
        /// </summary>
        private BackgroundWorker rawLoader = null;
        /// <summary>
        /// Set by AddFile when a new file arrives while the worker is busy. The completion handler
        /// then drops that stale result and clears the flag.
        /// </summary>
        private Boolean bCancelRaw;
        private Boolean bResetControls;
        /// <summary>
        /// Folder of the last file picked in the open dialog. Dropped files do not change it.
        /// </summary>
        private String sLastInputDir;

        public ucEffectPanel()
        {
            // Must run first, because every named element used below is created here.
            InitializeComponent();

            // The main window must already exist; vBrush below reads renderGrid from it.
            mainWindow = Application.Current.MainWindow as MainWindow;

            // Init background worker
            rawLoader = new BackgroundWorker();
            // DoWork runs on a pool thread. RunWorkerCompleted is raised back on this UI thread,
            // so UI elements may only be touched in the completion handler.
            rawLoader.DoWork += rawLoader_DoWork;
            rawLoader.RunWorkerCompleted += rawLoader_RunWorkerCompleted;

            // Hide preview image
            previewControl.Visibility = Visibility.Hidden;
            // Horizontal markers start visible, matching the horizontal layout that btnReset_Click
            // and the preview methods use for index 0.
            gridMarkerHorizontal.Visibility = System.Windows.Visibility.Visible;

            // Bind the visual brush
            vBrush.Visual = mainWindow.renderGrid;

            // Set slider min/max values
            sliderBlur.Minimum = 0.0;
            // Placeholder blur range used until an image exists. btnReset_Click sets the same
            // values when inputImage is null and scales them to the image height otherwise.
            sliderBlur.Maximum = 1.0;
            sliderBlur.Value = 0.5;
        }

        /*
         * THE GRID CAPTURE THE ADD FILE DRAG AND DROP
         */
        private void Grid_Drop(object sender, DragEventArgs e)
        {
            // Only file drops are handled; other drag data is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first of several dropped files is used.
                String[] sFiles = (String[])e.Data.GetData(DataFormats.FileDrop);
                String fileName = sFiles[0];

                String sExtension = fileName;
                // Everything after the last dot is taken as the extension. For "C:\pics\a.NEF" the
                // dot sits at index 10, so Remove(0, 11) leaves "NEF". A name with no dot gives
                // -1, Remove(0, 0) removes nothing, and the whole name is tested instead.
                int dotPos = sExtension.LastIndexOf(".");
                sExtension = sExtension.Remove(0, dotPos + 1);
                // The extension is lower-cased because the filter string lists extensions in lower
                // case.
                if (!sFileFilter.Contains(sExtension.ToLower())) return;

                AddFile(fileName);
            }
        }

        /// <summary>
        /// Uses the Windows Forms open dialog, so the result is tested against
        /// System.Windows.Forms.DialogResult.OK.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Show open file dialog box
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.Filter = sFileFilter;

            // Dont allow multiple selection but filters
            dlg.Multiselect = false;

            // Set the initial directory
            if ((sLastInputDir != null) && (Directory.Exists(sLastInputDir)))
            {
                // The remembered folder is used only if it still exists, so a deleted or unplugged
                // folder falls back to the dialog's default.
                dlg.InitialDirectory = sLastInputDir;
            }

            // Get the selected file name
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

            // Save the directory
            FileInfo fi = new FileInfo(dlg.FileName);
            // The folder is saved before loading, so it is remembered even if the file later fails
            // to decode.
            sLastInputDir = fi.DirectoryName;

            AddFile(dlg.FileName);
        }

        /// <summary>
        /// Resets the view for a new file and tries a fast decode on the UI thread, falling back to
        /// the raw worker. bCancelRaw is set to whether a decode is already running. If one is, its
        /// result belongs to the earlier file and the completion handler throws it away. Showing
        /// the effect and the lines first puts the toggle buttons into a known state before the new
        /// picture appears.
        /// </summary>
        private void AddFile(String filename)
        {
            // Reset the input image
            sInputImage = null;
            // Cleared first, so save, reset and resize see no image while loading.
            inputImage = null;

            // Drop the result of a raw load still running for an earlier file
            bCancelRaw = rawLoader.IsBusy;

            // Hide effect preview image
            previewControl.Visibility = Visibility.Hidden;

            // Disable buttons until input image load is complete
            borderButtons.IsEnabled = false;

            // Show effect image
            btnShowEffect_Click(null, null);

            // Show the marker lines
            btnShowLines_Click(null, null);

            // Set the new input image filename
            sInputImage = filename;

            // Update status
            mainWindow.txtStatus.Text = sInputImage;

            // Stays null until one of the decode paths succeeds.
            inputImage = null;

            // Check for MOS as its not supported by Bitmap
            Boolean bSupportedFormat = false;
            // The extension check is upper-cased, so ".mos" and ".MOS" both skip the fast path.
            FileInfo fi = new FileInfo(sInputImage);
            if (fi.Extension.ToUpper() != ".MOS")    // Only do the fast open for supported formats
            {
                // Try faster method first
                try
                {
                    // Any exception while constructing the BitmapImage from the path sends the
                    // file to the raw decoder below instead.
                    inputImage = new BitmapImage(new Uri(sInputImage));
                    // On this path the buttons are enabled and InitEffect runs at once, without
                    // any worker involved.
                    bSupportedFormat = true;

                    // Enable buttons for load complete
                    borderButtons.IsEnabled = true;

                    // Initialize the effect
                    InitEffect();
                }
                catch (Exception ex)
                {
                    // The exception is dropped; the flag alone routes the file to the raw decoder.
                    bSupportedFormat = false;
                }
            }

            // Reached for .MOS files and for files the direct decode rejected.
            if (!bSupportedFormat)
            {
                // Start the loading animation
                Storyboard sb = (Storyboard)FindResource("StoryboardLoading");
                // The loading animation and imgLoading are stopped and hidden again in
                // rawLoader_RunWorkerCompleted.
                sb.Begin();
                imgLoading.Visibility = Visibility.Visible;

                // If an earlier decode is still running, no second one starts. When it completes,
                // bCancelRaw is true and inputImage is still null, so the completion handler calls
                // AddFile with the current path. By then the worker is idle and this decode
                // starts. For example, raw file A is decoding, raw file B is picked, A finishes
                // and is dropped, then B is decoded.
                if (!rawLoader.IsBusy)
                {
                    rawLoader.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Runs off the UI thread and touches no UI element. Every exception is caught here, so a
        /// failed decode reaches the completion handler as a null Result rather than through
        /// e.Error.
        /// </summary>
        private void rawLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The path is read once when the decode starts. A later change by AddFile does not
                // affect this decode.
                String filename = sInputImage;

                using (RawImage raw = RawImage.FromFile(filename))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // RawImage returns a System.IO.Stream object
                        using (Stream image = raw.ToBitmapStream())
                        {
                            // The decoded stream is copied into memory so the raw image and its
                            // stream can be disposed when their using blocks end.
                            image.CopyTo(ms);
                            BitmapImage mybitmap = new BitmapImage();
                            mybitmap.BeginInit();
                            // The copy leaves the position at the end, so it is rewound before the
                            // bitmap reads it.
                            ms.Position = 0;
                            mybitmap.StreamSource = ms;
                            // OnLoad makes EndInit decode all pixels at once. The bitmap therefore
                            // no longer needs the MemoryStream, which is disposed when its using
                            // block closes.
                            mybitmap.CacheOption = BitmapCacheOption.OnLoad;
                            mybitmap.EndInit();
                            // Freezing lets the bitmap, created on the worker thread, be used by
                            // the UI thread in the completion handler.
                            mybitmap.Freeze();
                            e.Result = mybitmap;
                        }
                    }
                }
            }

            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread once the worker ends. The animation is stopped and the buttons are
        /// re-enabled on every outcome, including a stale result.
        /// </summary>
        private void rawLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Storyboard sb = (Storyboard)this.FindResource("StoryboardLoading");
            sb.Stop();
            imgLoading.Visibility = Visibility.Collapsed;

            // Re-enable buttons
            borderButtons.IsEnabled = true;

            // Exceptions inside DoWork are caught there, so a failed decode normally arrives as a
            // null Result, handled further down.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
                return;
            }

            // A newer file was picked while this result was being decoded. If that file already
            // loaded through the fast path, inputImage is set and nothing more happens; otherwise
            // AddFile starts the decode for it.
            if (bCancelRaw)
            {
                bCancelRaw = false;

                // Load the raw file that was opened while the earlier one was decoding
                if (inputImage == null)
                {
                    AddFile(sInputImage);
                }
                return;
            }

            // A null Result, from a failed decode, casts to null here.
            inputImage = (BitmapImage)e.Result;

            if (inputImage == null)
            {
                // A wndMessage window is shown modally, and the view keeps no image.
                wndMessage msg = new wndMessage();
                msg.ShowDialog();
                return;
            }
            
            InitEffect();
        }

        private void InitEffect()
        {
            // Nothing to show while no picture is loaded.
            if (inputImage == null) return;

            previewControl.Visibility = Visibility.Visible;     

            // Both layers get the same picture at its pixel size, so the blurred back copy and the
            // masked front copy overlay exactly.
            mainWindow.imgRenderBack.Source = inputImage;
            mainWindow.imgRenderBack.Width = inputImage.PixelWidth;
            mainWindow.imgRenderBack.Height = inputImage.PixelHeight;

            mainWindow.imgRenderFront.Source = inputImage;
            mainWindow.imgRenderFront.Width = inputImage.PixelWidth;
            mainWindow.imgRenderFront.Height = inputImage.PixelHeight;

            imgOriginal.Source = inputImage;

            // The status shows the path and the pixel size, for example "C:\a.jpg   (6000 x
            // 4000)".
            mainWindow.txtStatus.Text = sInputImage + "   (" + inputImage.PixelWidth + " x " + inputImage.PixelHeight + ")";

            // Resetting the sliders raises their ValueChanged handlers, which rebuild the blur and
            // other effects for the new image size before the mask is built below.
            btnReset_Click(null, null);

            // Builds the mask and markers for the current mode. An index outside 0 to 2 builds no
            // mask.
            if (comboTiltShiftEffect.SelectedIndex == 0)
            {
                HorizontalPreview();
            }
            else if (comboTiltShiftEffect.SelectedIndex == 1)
            {
                VerticalPreview();
            }
            else if (comboTiltShiftEffect.SelectedIndex == 2)
            {
                RadialPreview();
            }

            // Called directly with null arguments to fit previewControl to the new image's aspect
            // ratio; the handler ignores its arguments.
            UserControl_SizeChanged(null, null);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Without a loaded image there is nothing to save, and the dialog is not shown.
            if (inputImage == null) return;// Nothing loaded yet

            // Show save file dialog box
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();

            // Set filter for file extension and default file extension 
            dlg.Filter = @"(*.bmp)|*.bmp|(*.jpg)|*.jpg|(*.png)|*.png|(*.tiff)|*.tiff";

            // Get the selected file name and return if the user pressed cancel
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

            // Don't bother saving if both images are missing
            if (mainWindow.imgRenderBack.Source == null || mainWindow.imgRenderFront.Source == null) return;

            // Get the file type from the selected filter, the index starts at 1
            int iFileType = dlg.FilterIndex;

            // At 96 dpi one layout unit becomes one pixel, so the output size in pixels equals
            // renderGrid's ActualWidth and ActualHeight. FilterIndex is 1-based: 1 bmp, 2 jpg, 3
            // png, 4 tiff.
            SaveCanvas(mainWindow, mainWindow.renderGrid, 96, dlg.FileName, iFileType);
        }

        /// <summary>
        /// Renders any grid to a file. Measure and Arrange at its current size make the visual tree
        /// laid out before it is drawn into the bitmap.
        /// </summary>
        public static void SaveCanvas(Window window, Grid canvas, int dpi, String filename, int filetype)
        {
            // Update the layout if not already done
            Size size = new Size(canvas.ActualWidth, canvas.ActualHeight);
            // Uses the grid's current actual size, so the result matches what is laid out now.
            canvas.Measure(size);
            canvas.Arrange(new Rect(size));

            // Create bitmap with the correct size
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)canvas.ActualWidth, (int)canvas.ActualHeight,
                dpi, dpi, PixelFormats.Pbgra32);

            // Render the canvas into the bitmap
            renderBitmap.Render(canvas);

            // The filter index picks the encoder. Every value other than 1 to 3, including 4,
            // writes TIFF.
            switch (filetype)
            {
                case 1:
                    SaveRTBAsBMP(renderBitmap, filename);
                    break;

                case 2:
                    SaveRTBAsJPG(renderBitmap, filename);
                    break;

                case 3:
                    SaveRTBAsPNG(renderBitmap, filename);
                    break;

                default:
                    SaveRTBAsTIF(renderBitmap, filename);
                    break;
            }
        }

        /// <summary>
        /// Wraps the rendered bitmap in one frame and encodes it as BMP. File.Create overwrites an
        /// existing file of the same name.
        /// </summary>
        private static void SaveRTBAsBMP(RenderTargetBitmap bmp, string filename)
        {
            var enc = new BmpBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bmp));
            using (Stream stm = File.Create(filename))
            {
                enc.Save(stm);
            }
        }

        private static void SaveRTBAsJPG(RenderTargetBitmap bmp, string filename)
        {
            // JPEG with quality 90 on the encoder's 1 to 100 scale.
            var enc = new JpegBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bmp));

            using (Stream stm = File.Create(filename))
            {
                // Quality is set before Save, which is the only point where it is read.
                enc.QualityLevel = 90;
                enc.Save(stm);
            }
        }

        private static void SaveRTBAsPNG(RenderTargetBitmap bmp, string filename)
        {
            // PNG, which keeps the alpha channel of the Pbgra32 render.
            var enc = new PngBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bmp));

            using (Stream stm = File.Create(filename))
            {
                enc.Save(stm);
            }
        }

        private static void SaveRTBAsTIF(RenderTargetBitmap bmp, string filename)
        {
            // TIFF, also used for any filter index outside 1 to 3.
            var enc = new TiffBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bmp));

            using (Stream stm = File.Create(filename))
            {
                enc.Save(stm);
            }
        }

        // Control code
        private void btnShowEffect_Click(object sender, RoutedEventArgs e)
        {
            gridShowEffect.Visibility = System.Windows.Visibility.Collapsed;
            gridShowOriginal.Visibility = System.Windows.Visibility.Visible;
            imgOriginal.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void btnShowOriginal_Click(object sender, RoutedEventArgs e)
        {
            gridShowEffect.Visibility = System.Windows.Visibility.Visible;
            gridShowOriginal.Visibility = System.Windows.Visibility.Collapsed;
            imgOriginal.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Hides all three marker sets whatever the mode. gridHideLines being Visible is what the
        /// other handlers read as "lines are on".
        /// </summary>
        private void btnHideLines_Click(object sender, RoutedEventArgs e)
        {
            gridShowLines.Visibility = System.Windows.Visibility.Visible;
            gridHideLines.Visibility = System.Windows.Visibility.Collapsed;
            gridMarkerHorizontal.Visibility = System.Windows.Visibility.Collapsed;
            gridMarkerVertical.Visibility = System.Windows.Visibility.Collapsed;
            gridMarkerRadial.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Shows only the marker set of the current mode. An index outside 0 to 2 shows none.
        /// </summary>
        private void btnShowLines_Click(object sender, RoutedEventArgs e)
        {
            gridShowLines.Visibility = System.Windows.Visibility.Collapsed;
            gridHideLines.Visibility = System.Windows.Visibility.Visible;
            if (comboTiltShiftEffect.SelectedIndex == 0)
            {
                gridMarkerHorizontal.Visibility = System.Windows.Visibility.Visible;
            }
            else if (comboTiltShiftEffect.SelectedIndex == 1)
            {
                gridMarkerVertical.Visibility = System.Windows.Visibility.Visible;
            }
            else if (comboTiltShiftEffect.SelectedIndex == 2)
            {
                gridMarkerRadial.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Switches the mode: hides every slider panel and marker set, then shows the selected
        /// panel and rebuilds its mask. That mode's markers are shown only if lines are currently
        /// on, which is tested through gridHideLines.
        /// </summary>
        private void comboTiltShiftEffect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                stackHorizontal.Visibility = System.Windows.Visibility.Collapsed;
                stackVertical.Visibility = System.Windows.Visibility.Collapsed;
                stackRadial.Visibility = System.Windows.Visibility.Collapsed;

                gridMarkerHorizontal.Visibility = System.Windows.Visibility.Collapsed;
                gridMarkerVertical.Visibility = System.Windows.Visibility.Collapsed;
                gridMarkerRadial.Visibility = System.Windows.Visibility.Collapsed;

                // Each preview call returns early while no image is loaded, so changing the mode
                // with no image only changes which panel is visible.
                if (comboTiltShiftEffect.SelectedIndex == 0)
                {
                    stackHorizontal.Visibility = System.Windows.Visibility.Visible;
                    if (gridHideLines.Visibility == System.Windows.Visibility.Visible)
                    {
                        gridMarkerHorizontal.Visibility = System.Windows.Visibility.Visible;
                    }
                    HorizontalPreview();
                }
                else if (comboTiltShiftEffect.SelectedIndex == 1)
                {
                    stackVertical.Visibility = System.Windows.Visibility.Visible;
                    if (gridHideLines.Visibility == System.Windows.Visibility.Visible)
                    {
                        gridMarkerVertical.Visibility = System.Windows.Visibility.Visible;
                    }
                    VerticalPreview();
                }
                else if (comboTiltShiftEffect.SelectedIndex == 2)
                {
                    stackRadial.Visibility = System.Windows.Visibility.Visible;
                    if (gridHideLines.Visibility == System.Windows.Visibility.Visible)
                    {
                        gridMarkerRadial.Visibility = System.Windows.Visibility.Visible;
                    }
                    RadialPreview();
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void sliderBlur_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Skips events raised while the XAML is still loading, before the named elements and
            // mainWindow are ready.
            if (!IsInitialized) return;

            try
            {
                // A value of 0 removes the blur entirely.
                if (sliderBlur.Value == 0)
                {
                    mainWindow.imgRenderBack.Effect = null;
                }
                else
                {
                    BlurEffect be = new BlurEffect();
                    // The radius is truncated to whole pixels; 66.7 gives 66, and anything below 1
                    // gives a radius of 0. Blur goes only on the back copy; the front copy stays
                    // sharp where the mask lets it through.
                    be.Radius = (int)sliderBlur.Value;
                    mainWindow.imgRenderBack.Effect = be;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void sliderSaturation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsInitialized) return;

            try
            {
                // Saturation 1 removes the effect from renderGrid; btnReset_Click sets this value.
                if (sliderSaturation.Value == 1)
                {
                    mainWindow.renderGrid.Effect = null;
                }
                else
                {
                    // Any other value puts a DesaturateEffect with that Saturation on the whole
                    // render grid, so both layers are affected.
                    DesaturateEffect de = new DesaturateEffect();
                    de.Saturation = sliderSaturation.Value;
                    mainWindow.renderGrid.Effect = de;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsInitialized) return;

            try
            {
                // Brightness 0 removes the effect from the front image.
                if (sliderBrightness.Value == 0)
                {
                    mainWindow.imgRenderFront.Effect = null;
                }
                else
                {
                    BloomEffect be = new BloomEffect();
                    // The slider value is scaled to BloomIntensity as value / 100 * 2; for
                    // example, 50 gives 1.0. Base intensity and both saturations stay at 1, and
                    // the effect goes only on the front, sharp copy.
                    be.BloomIntensity = (sliderBrightness.Value / 100)*2;
                    be.BaseIntensity = 1;
                    be.BloomSaturation = 1;
                    be.BaseSaturation = 1;
                    mainWindow.imgRenderFront.Effect = be;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Each horizontal slider rebuilds the whole mask and its markers.
        /// </summary>
        private void sliderHorizontalCenter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            HorizontalPreview();
        }

        private void sliderHorizontalRange_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            HorizontalPreview();
        }

        private void sliderHorizontalAngle_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            HorizontalPreview();
        }

        /// <summary>
        /// Builds a vertical white-to-transparent gradient used as gridFront's opacity mask. The
        /// front layer stays opaque around the center line and fades to transparent on both sides,
        /// letting the blurred back layer show there.
        /// </summary>
        private void HorizontalPreview()
        {
            // Slider events raised during XAML loading are ignored.
            if (!IsInitialized) return;

            // Can't do preview without images
            if (mainWindow.imgRenderBack.Source == null || mainWindow.imgRenderFront.Source == null) return;

            // Create the linear gradient brush
            LinearGradientBrush lgBrush = new LinearGradientBrush();
            GradientStop greyFirst = new GradientStop();
            GradientStop greyMiddle = new GradientStop();
            GradientStop greyLast = new GradientStop();

            // Set the colors
            greyFirst.Color = Color.FromArgb(0, 255, 255, 255);
            greyMiddle.Color = Color.FromArgb(255, 255, 255, 255);
            greyLast.Color = Color.FromArgb(0, 255, 255, 255);

            // Set the offsets
            greyFirst.Offset = sliderHorizontalCenter.Value + sliderHorizontalRange.Value;
            // Offsets are fractions of the height from top to bottom. With center 0.5 and range
            // 0.25, the mask is opaque at 0.5 and fully transparent at 0.25 and 0.75, and it stays
            // transparent beyond those stops.
            greyMiddle.Offset = sliderHorizontalCenter.Value;
            greyLast.Offset = sliderHorizontalCenter.Value - sliderHorizontalRange.Value;

            // Add the gradient stops
            lgBrush.GradientStops.Add(greyFirst);
            lgBrush.GradientStops.Add(greyMiddle);
            lgBrush.GradientStops.Add(greyLast);

            // The gradient runs top to bottom. It is then turned about the brush center by (angle
            // - 0.5) * 90 degrees: 0.5 gives no turn, and each 0.1 away from it turns 9 degrees.
            lgBrush.StartPoint = new Point(0.5, 0.0);
            lgBrush.EndPoint = new Point(0.5, 1.0);

            // Apply the rotation
            lgBrush.RelativeTransform = new RotateTransform((sliderHorizontalAngle.Value - 0.5) * 90, 0.5, 0.5);

            // Set the render grid mask to this brush
            mainWindow.gridFront.OpacityMask = lgBrush;

            // Keeps the marker lines in step with the mask just built.
            HorizontalMarkers();
        }

        /// <summary>
        /// Places three guide rectangles over the preview for the center line and the two range
        /// edges of the horizontal band.
        /// </summary>
        private void HorizontalMarkers()
        {
            double ratio = previewControl.ActualHeight / previewControl.ActualWidth;
            double rad = Math.Atan(ratio);
            // A 45-degree turn in the brush's relative space lines up with the box diagonal, which
            // on screen sits at atan(height / width). For an 800 x 600 preview that is atan(0.75),
            // about 36.87 degrees.
            double maxAngle = rad / Math.PI * 180;

            try
            {
                rectOffset.RenderTransformOrigin = new Point(0.5, 0.5);
                ScaleTransform st = new ScaleTransform();
                // Each marker is stretched four times horizontally about its center, so it still
                // spans the preview when rotated.
                st.ScaleX = 4.0;
                st.ScaleY = 1.0;

                RotateTransform rt = new RotateTransform();
                // Angle 0 or 1 turns the marker to minus or plus the diagonal angle, matching the
                // mask's ±45 degree relative turn.
                rt.Angle = (sliderHorizontalAngle.Value - 0.5) * maxAngle * 2;

                TranslateTransform tt = new TranslateTransform();
                tt.X = 0;
                // Both branches come to the same result: base position plus |angle - 0.5| *
                // (height - 2) * (center - 0.5). An off-center line therefore moves further from
                // the middle as the tilt grows.
                if (sliderHorizontalAngle.Value < 0.5)
                {
                    // For height 602, center 0.75 and angle 0.25, Y = 600 * 0.75 - (-0.25 * 600 *
                    // 0.25) = 450 + 37.5 = 487.5. Angle 0.75 gives the same 487.5 through the
                    // other branch.
                    tt.Y = (((previewControl.ActualHeight - 2) * sliderHorizontalCenter.Value) - ((sliderHorizontalAngle.Value - 0.5) * ((previewControl.ActualHeight - 2) * (sliderHorizontalCenter.Value - 0.5))));
                }
                else
                {
                    tt.Y = (((previewControl.ActualHeight - 2) * sliderHorizontalCenter.Value) + ((sliderHorizontalAngle.Value - 0.5) * ((previewControl.ActualHeight - 2) * (sliderHorizontalCenter.Value - 0.5))));
                }

                TransformGroup tg = new TransformGroup();
                tg.Children.Add(st);
                tg.Children.Add(rt);
                tg.Children.Add(tt);

                rectOffset.RenderTransform = tg;
            }
            catch (Exception ex)
            {
            }

            try
            {
                rectRangeTop.RenderTransformOrigin = new Point(0.5, 0.5);
                ScaleTransform st = new ScaleTransform();
                st.ScaleX = 4.0;
                st.ScaleY = 1.0;

                RotateTransform rt = new RotateTransform();
                rt.Angle = (sliderHorizontalAngle.Value - 0.5) * maxAngle * 2;

                TranslateTransform tt = new TranslateTransform();
                tt.X = 0;
                if (sliderHorizontalAngle.Value < 0.5)
                {
                    // The top range marker uses center + range as its base position, with the same
                    // tilt term taken from the center alone.
                    tt.Y = (((previewControl.ActualHeight - 2) * (sliderHorizontalCenter.Value + sliderHorizontalRange.Value)) - ((sliderHorizontalAngle.Value - 0.5) * ((previewControl.ActualHeight - 2) * (sliderHorizontalCenter.Value - 0.5))));
                }
                else
                {
                    tt.Y = (((previewControl.ActualHeight - 2) * (sliderHorizontalCenter.Value + sliderHorizontalRange.Value)) + ((sliderHorizontalAngle.Value - 0.5) * ((previewControl.ActualHeight - 2) * (sliderHorizontalCenter.Value - 0.5))));
                }

                TransformGroup tg = new TransformGroup();
                tg.Children.Add(st);
                tg.Children.Add(rt);
                tg.Children.Add(tt);

                rectRangeTop.RenderTransform = tg;
            }
            catch (Exception ex)
            {
            }

            try
            {
                rectRangeBottom.RenderTransformOrigin = new Point(0.5, 0.5);
                ScaleTransform st = new ScaleTransform();
                st.ScaleX = 4.0;
                st.ScaleY = 1.0;

                RotateTransform rt = new RotateTransform();
                rt.Angle = (sliderHorizontalAngle.Value - 0.5) * maxAngle * 2;

                TranslateTransform tt = new TranslateTransform();
                tt.X = 0;
                if (sliderHorizontalAngle.Value < 0.5)
                {
                    // The bottom range marker uses center - range as its base position. With
                    // center 0.5, the tilt term is zero and the three lines are evenly spaced by
                    // range * (height - 2).
                    tt.Y = (((previewControl.ActualHeight - 2) * (sliderHorizontalCenter.Value - sliderHorizontalRange.Value)) - ((sliderHorizontalAngle.Value - 0.5) * ((previewControl.ActualHeight - 2) * (sliderHorizontalCenter.Value - 0.5))));
                }
                else
                {
                    tt.Y = (((previewControl.ActualHeight - 2) * (sliderHorizontalCenter.Value - sliderHorizontalRange.Value)) + ((sliderHorizontalAngle.Value - 0.5) * ((previewControl.ActualHeight - 2) * (sliderHorizontalCenter.Value - 0.5))));
                }

                TransformGroup tg = new TransformGroup();
                tg.Children.Add(st);
                tg.Children.Add(rt);
                tg.Children.Add(tt);

                rectRangeBottom.RenderTransform = tg;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Each vertical slider rebuilds the whole mask and its markers.
        /// </summary>
        private void sliderVerticalCenter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VerticalPreview();
        }

        private void sliderVerticalRange_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VerticalPreview();
        }

        private void sliderVerticalAngle_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VerticalPreview();
        }

        /// <summary>
        /// Same as HorizontalPreview, but the band is vertical: the gradient runs across the width.
        /// </summary>
        private void VerticalPreview()
        {
            if (!IsInitialized) return;

            // Can't do preview without images
            if (mainWindow.imgRenderBack.Source == null || mainWindow.imgRenderFront.Source == null) return;

            // Create the linear gradient brush
            LinearGradientBrush lgBrush = new LinearGradientBrush();
            GradientStop greyFirst = new GradientStop();
            GradientStop greyMiddle = new GradientStop();
            GradientStop greyLast = new GradientStop();

            // Set the colors
            greyFirst.Color = Color.FromArgb(0, 255, 255, 255);
            greyMiddle.Color = Color.FromArgb(255, 255, 255, 255);
            greyLast.Color = Color.FromArgb(0, 255, 255, 255);

            // Set the offsets
            greyFirst.Offset = sliderVerticalCenter.Value + sliderVerticalRange.Value;
            // The stop layout is as in the horizontal mode: opaque at the center and transparent
            // at center ± range, measured along the gradient direction.
            greyMiddle.Offset = sliderVerticalCenter.Value;
            greyLast.Offset = sliderVerticalCenter.Value - sliderVerticalRange.Value;

            // Add the gradient stops
            lgBrush.GradientStops.Add(greyFirst);
            lgBrush.GradientStops.Add(greyMiddle);
            lgBrush.GradientStops.Add(greyLast);

            // The gradient starts at the right edge and ends at the left, so offset 0 is the right
            // side; a center of 0.2 puts the sharp band near the right.
            lgBrush.StartPoint = new Point(1.0, 0.5);
            lgBrush.EndPoint = new Point(0.0, 0.5);

            // Apply the rotation
            lgBrush.RelativeTransform = new RotateTransform((sliderVerticalAngle.Value - 0.5) * 90, 0.5, 0.5);

            // Set the render grid mask to this brush
            mainWindow.gridFront.OpacityMask = lgBrush;

            // Keeps the vertical markers in step with the mask just built.
            VerticalMarkers();
        }

        /// <summary>
        /// Places the vertical center and range markers. The diagonal angle is atan(width / height)
        /// because the band turns away from the vertical.
        /// </summary>
        private void VerticalMarkers()
        {
            double ratio = previewControl.ActualWidth / previewControl.ActualHeight;
            double rad = Math.Atan(ratio);
            double maxAngle = rad / Math.PI * 180;

            try
            {
                rectVerticalOffset.RenderTransformOrigin = new Point(0.5, 0.5);
                ScaleTransform st = new ScaleTransform();
                st.ScaleX = 1.0;
                // Stretched four times vertically, so the rotated marker still spans the preview
                // height.
                st.ScaleY = 4.0;

                RotateTransform rt = new RotateTransform();
                rt.Angle = (sliderVerticalAngle.Value - 0.5) * maxAngle * 2;

                TranslateTransform tt = new TranslateTransform();
                // Positions are mirrored as Maximum - center because the gradient runs right to
                // left. With Maximum 1 and center 0.2, the line sits at 0.8 of the width. Both
                // branches subtract |angle - 0.5| * (width - 2) * (center - 0.5).
                if (sliderVerticalAngle.Value < 0.5)
                {
                    tt.X = ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Maximum - sliderVerticalCenter.Value)) + ((sliderVerticalAngle.Value - 0.5) * ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Value - 0.5)));
                }
                else
                {
                    tt.X = ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Maximum - sliderVerticalCenter.Value)) - ((sliderVerticalAngle.Value - 0.5) * ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Value - 0.5)));
                }
                tt.Y = 0;

                TransformGroup tg = new TransformGroup();
                tg.Children.Add(st);
                tg.Children.Add(rt);
                tg.Children.Add(tt);

                rectVerticalOffset.RenderTransform = tg;
            }
            catch (Exception ex)
            {
            }

            try
            {
                rectVerticalRangeTop.RenderTransformOrigin = new Point(0.5, 0.5);
                ScaleTransform st = new ScaleTransform();
                st.ScaleX = 1.0;
                st.ScaleY = 4.0;

                RotateTransform rt = new RotateTransform();
                rt.Angle = (sliderVerticalAngle.Value - 0.5) * maxAngle * 2;

                TranslateTransform tt = new TranslateTransform();
                if (sliderVerticalAngle.Value < 0.5)
                {
                    // The top range marker's base position is Maximum - center + range, which is
                    // the left edge of the band.
                    tt.X = ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Maximum - sliderVerticalCenter.Value + sliderVerticalRange.Value)) + ((sliderVerticalAngle.Value - 0.5) * ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Value - 0.5)));
                }
                else
                {
                    tt.X = ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Maximum - sliderVerticalCenter.Value + sliderVerticalRange.Value)) - ((sliderVerticalAngle.Value - 0.5) * ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Value - 0.5)));
                }
                tt.Y = 0;

                TransformGroup tg = new TransformGroup();
                tg.Children.Add(st);
                tg.Children.Add(rt);
                tg.Children.Add(tt);

                rectVerticalRangeTop.RenderTransform = tg;
            }
            catch (Exception ex)
            {
            }

            try
            {
                rectVerticalRangeBottom.RenderTransformOrigin = new Point(0.5, 0.5);
                ScaleTransform st = new ScaleTransform();
                st.ScaleX = 1.0;
                st.ScaleY = 4.0;

                RotateTransform rt = new RotateTransform();
                rt.Angle = (sliderVerticalAngle.Value - 0.5) * maxAngle * 2;

                TranslateTransform tt = new TranslateTransform();
                if (sliderVerticalAngle.Value < 0.5)
                {
                    // The bottom range marker's base position is Maximum - center - range, which
                    // is the right edge of the band.
                    tt.X = ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Maximum - sliderVerticalCenter.Value - sliderVerticalRange.Value)) + ((sliderVerticalAngle.Value - 0.5) * ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Value - 0.5)));
                }
                else
                {
                    tt.X = ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Maximum - sliderVerticalCenter.Value - sliderVerticalRange.Value)) - ((sliderVerticalAngle.Value - 0.5) * ((previewControl.ActualWidth - 2) * (sliderVerticalCenter.Value - 0.5)));
                }
                tt.Y = 0;

                TransformGroup tg = new TransformGroup();
                tg.Children.Add(st);
                tg.Children.Add(rt);
                tg.Children.Add(tt);

                rectVerticalRangeBottom.RenderTransform = tg;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Each radial slider rebuilds the radial mask and its markers.
        /// </summary>
        private void sliderRadialRange_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            RadialPreview();
        }

        private void sliderRadialX_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            RadialPreview();
        }

        private void sliderRadialY_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            RadialPreview();
        }

        /// <summary>
        /// Builds an elliptical mask centered at the X and Y slider values, as fractions of the
        /// box. The front layer is opaque near that point and fades out with distance.
        /// </summary>
        private void RadialPreview()
        {
            if (!IsInitialized) return;

            // Cant do preview without images
            if (mainWindow.imgRenderBack.Source == null || mainWindow.imgRenderFront.Source == null) return;

            // Create the radial gradient brush
            RadialGradientBrush rgBrush = new RadialGradientBrush();
            rgBrush.GradientOrigin = new Point(sliderRadialX.Value, sliderRadialY.Value);
            rgBrush.Center = new Point(sliderRadialX.Value, sliderRadialY.Value);
            // Radii of 0.5 in relative units make the ellipse follow the preview's proportions, so
            // it is a circle only for a square image.
            rgBrush.RadiusX = 0.5;
            rgBrush.RadiusY = 0.5;

            //Add transparent color
            GradientStop greyFirst = new GradientStop();
            greyFirst.Color = Color.FromArgb(0, 255, 255, 255);

            //Add opaque color
            GradientStop greyLast = new GradientStop();
            // Offsets are fractions of the radius. The opaque stop sits at range / 10 and the
            // transparent stop at range * 2 + 0.01; range 0.5 gives 0.05 and 1.01. The extra 0.01
            // keeps the outer stop beyond the inner one even at range 0, where both would
            // otherwise be 0.
            greyLast.Color = Color.FromArgb(255, 255, 255, 255);

            // Set the outer transparent offset
            greyFirst.Offset = (sliderRadialRange.Value * 2 + 0.01);

            // Set the inner opaque offset
            greyLast.Offset = (sliderRadialRange.Value / 10);

            // Add the gradient stops to the RadialGradientBrush
            rgBrush.GradientStops.Add(greyFirst);
            rgBrush.GradientStops.Add(greyLast);

            // Set the render grid mask to this brush
            mainWindow.gridFront.OpacityMask = rgBrush;

            // Keeps the radial markers in step with the mask just built.
            RadialMarkers();
        }

        /// <summary>
        /// Moves the center marker and three ellipse outlines to the radial focus. Offsets are
        /// measured from the middle, because the sliders give positions from 0 to 1 and 0.5 means
        /// no shift.
        /// </summary>
        private void RadialMarkers()
        {
            // Calculate the markers based on the size of the preview because the markers are in two coordinate spaces, circle is seen as ellipse in window space
            double ratio = previewControl.ActualWidth / previewControl.ActualHeight;

            // The longer side is used as the base for the shift, and the other axis is scaled by
            // the aspect ratio so both use the same units.
            if (previewControl.ActualWidth > previewControl.ActualHeight)
            {

                try
                {
                    rectVerticalOffset.RenderTransformOrigin = new Point(0.5, 0.5);
                    TranslateTransform tt = new TranslateTransform();
                    tt.X = ((previewControl.ActualWidth - 2) * (sliderRadialX.Value - 0.5));
                    // Dividing by the width / height ratio turns a width-based distance into a
                    // height-based one. For an 802 x 602 preview and Y = 1, the shift is 800 * 0.5
                    // / 1.332, about 300.
                    tt.Y = ((previewControl.ActualWidth - 2) * (sliderRadialY.Value - 0.5)) / ratio;

                    TransformGroup tg = new TransformGroup();
                    tg.Children.Add(tt);

                    // One transform group is shared by all four markers, so they move together.
                    rectRadialCenter.RenderTransform = tg;
                    rectRadialOffset.RenderTransform = tg;
                    rectRadialOffsetInner.RenderTransform = tg;
                    rectRadialOffsetOutter.RenderTransform = tg;

                    // The ellipse size is range * 1.5 times the preview size on each axis; an 800
                    // x 600 preview with range 0.5 gives 600 x 450.
                    rectRadialOffset.Width = (sliderRadialRange.Value) * (previewControl.ActualWidth * 1.5);
                    rectRadialOffset.Height = ((previewControl.ActualWidth * 1.5) / ratio) * (sliderRadialRange.Value);

                    // The inner and outer outlines are 2 units larger and smaller than the main
                    // outline.
                    rectRadialOffsetInner.Width = (sliderRadialRange.Value) * (previewControl.ActualWidth * 1.5) + 2;
                    rectRadialOffsetInner.Height = ((previewControl.ActualWidth * 1.5) / ratio) * (sliderRadialRange.Value) + 2;

                    rectRadialOffsetOutter.Width = (sliderRadialRange.Value) * (previewControl.ActualWidth * 1.5) - 2;
                    rectRadialOffsetOutter.Height = ((previewControl.ActualWidth * 1.5) / ratio) * (sliderRadialRange.Value) - 2;
                }
                catch (Exception ex)
                {
                }
            }
            else
            {

                try
                {
                    rectVerticalOffset.RenderTransformOrigin = new Point(0.5, 0.5);
                    TranslateTransform tt = new TranslateTransform();
                    // In a tall or square preview the height is the base, and the X shift is
                    // scaled up by the ratio instead.
                    tt.X = ((previewControl.ActualHeight - 2) * (sliderRadialX.Value - 0.5)) * ratio;
                    tt.Y = ((previewControl.ActualHeight - 2) * (sliderRadialY.Value - 0.5));

                    TransformGroup tg = new TransformGroup();
                    tg.Children.Add(tt);

                    rectRadialCenter.RenderTransform = tg;
                    rectRadialOffset.RenderTransform = tg;
                    rectRadialOffsetInner.RenderTransform = tg;
                    rectRadialOffsetOutter.RenderTransform = tg;

                    // Sizes use the same formulas as in the wide case; only the position base
                    // differs between the two branches.
                    rectRadialOffset.Width = (sliderRadialRange.Value) * (previewControl.ActualWidth * 1.5);
                    rectRadialOffset.Height = ((previewControl.ActualWidth * 1.5) / ratio) * (sliderRadialRange.Value);

                    rectRadialOffsetInner.Width = (sliderRadialRange.Value) * (previewControl.ActualWidth * 1.5) + 2;
                    rectRadialOffsetInner.Height = ((previewControl.ActualWidth * 1.5) / ratio) * (sliderRadialRange.Value) + 2;

                    rectRadialOffsetOutter.Width = (sliderRadialRange.Value) * (previewControl.ActualWidth * 1.5) - 2;
                    rectRadialOffsetOutter.Height = ((previewControl.ActualWidth * 1.5) / ratio) * (sliderRadialRange.Value) - 2;
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Sets the blur range from the image height and returns the active mode's geometry,
        /// saturation and brightness to neutral. Each change fires its ValueChanged handler, which
        /// rebuilds the effect or mask.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            if (inputImage != null)
            {
                sliderBlur.Minimum = 0.0;
                // The blur scales with the image height: a 3000-pixel-high image gives maximum
                // 100, default 50 and steps of 1, so the look stays the same at different
                // resolutions.
                sliderBlur.Maximum = (double)inputImage.PixelHeight / 600 * 20;
                sliderBlur.Value = (double)inputImage.PixelHeight / 600 * 10;
                sliderBlur.LargeChange = sliderBlur.Maximum / 100;
                sliderBlur.SmallChange = sliderBlur.Maximum / 100;
            }
            else
            {
                // With no image, the placeholder range from the constructor is restored.
                sliderBlur.Minimum = 0.0;
                sliderBlur.Maximum = 1.0;
                sliderBlur.Value = 0.5;
            }

            // Only the active mode's sliders are reset; the other modes keep their values.
            if (comboTiltShiftEffect.SelectedIndex == 0)
            {
                sliderHorizontalCenter.Value = 0.5;
                sliderHorizontalRange.Value = 0.25;
                sliderHorizontalAngle.Value = 0.5;
            }
            else if (comboTiltShiftEffect.SelectedIndex == 1)
            {
                sliderVerticalCenter.Value = 0.5;
                sliderVerticalRange.Value = 0.25;
                sliderVerticalAngle.Value = 0.5;
            }
            else if (comboTiltShiftEffect.SelectedIndex == 2)
            {
                sliderRadialX.Value = 0.5;
                sliderRadialY.Value = 0.5;
                sliderRadialRange.Value = 0.5;
            }

            // Saturation 1 and brightness 0 are the values at which their handlers remove the
            // effects.
            sliderSaturation.Value = 1;
            sliderBrightness.Value = 0;
        }

        /// <summary>
        /// Fits previewControl inside gridPreview at the image's aspect ratio.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!IsInitialized) return;
            if (inputImage == null) return;

            // If the area is relatively wider than the image, the height fills it and the width
            // follows. For a 1000 x 500 area (2.0) and a 6000 x 4000 image (1.5), the result is
            // 750 x 500. Otherwise the width fills the area and the height follows.
            if ((gridPreview.ActualWidth / gridPreview.ActualHeight) >= ((double)inputImage.PixelWidth / inputImage.PixelHeight))
            {
                previewControl.Height = gridPreview.ActualHeight;
                previewControl.Width = gridPreview.ActualHeight * ((double)inputImage.PixelWidth / inputImage.PixelHeight);
            }
            else
            {
                previewControl.Width = gridPreview.ActualWidth;
                previewControl.Height = gridPreview.ActualWidth * ((double)inputImage.PixelHeight / inputImage.PixelWidth);
            }
        }

        /// <summary>
        /// Every marker set is placed in preview pixels, so all three are recomputed on each
        /// resize, including hidden ones, so they are right when switched on.
        /// </summary>
        private void previewControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            HorizontalMarkers();
            VerticalMarkers();
            RadialMarkers();
        }
    }
}
