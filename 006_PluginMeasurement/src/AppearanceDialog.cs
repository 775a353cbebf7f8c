/*
 * Builds a fixed-size dialog in code that shows the current defaults from Measurement.Appearance
 * in two controls, one for object lines and one for annotation text. The constructor lays out the
 * controls first, then localizes them, then loads the appearance values; the localization step
 * needs the control names set beforehand. The read-only properties afterwards return the live
 * control values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Util;

namespace PluginMeasurement
{
    /// <summary>
    /// Edits the default look of measurement objects and their labels, starting from
    /// Measurement.Appearance; the caller reads the choice after OK.
    /// </summary>
    public class AppearanceDialog : Form
    {
        private ObjectAppearanceCtrl objectAppearance;
        private AnnotationConfigCtrl annotationConfig;
        private Button cmdOK;
        private Button cmdCancel;

        public AppearanceDialog()
        {
            SuspendLayout();
            // GrowAndShrink lets this control size itself to its content; the annotation control
            // below starts at a fixed 120-pixel offset regardless.
            objectAppearance = new ObjectAppearanceCtrl { Name = "objectAppearance", Location = new Point(0, 0), AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            annotationConfig = new AnnotationConfigCtrl { Name = "annotationConfig", Location = new Point(0, 120) };
            cmdOK = new Button { Name = "cmdOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(296, 466) };
            cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(380, 466) };
            Controls.AddRange(new Control[] { objectAppearance, annotationConfig, cmdOK, cmdCancel });
            // Enter and Esc press these buttons, and their DialogResult values close a modal
            // dialog with OK or Cancel.
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(464, 498);
            Name = "AppearanceDialog";
            Text = "Appearance";
            // Passing false resumes layout without forcing an immediate layout pass.
            ResumeLayout(false);

            // This sets the shared static resource for every later LocalizationManager caller as
            // well. Keys use this form's type name as the prefix for every nested control, e.g.
            // AppearanceDialog_cmdOK, and AppearanceDialog_AppearanceDialog for the title.
            LocalizationManager.Resource = Localization.ResourceManager;
            LocalizationManager.UpdateControl(this);

            OverlayAppearance appearance = Measurement.Appearance;
            objectAppearance.LineColor = appearance.LineColor;
            objectAppearance.EdgeColor = appearance.EdgeColor;
            // The int cast drops any fractional width, e.g. 2.7 would show as 2.
            objectAppearance.LineWidth = (int)appearance.LineWidth;
            annotationConfig.SelectedFont = appearance.AnnotationFont;
            annotationConfig.BackgroundColor = appearance.AnnotationBackColor;
            annotationConfig.BorderColor = appearance.AnnotationBorderColor;
            annotationConfig.TextColor = appearance.AnnotationTextColor;
        }

        /// <summary>
        /// Each getter reads its control on every call, so it returns whatever the user left there,
        /// not a copy taken at OK.
        /// </summary>
        public Color LineColor { get { return objectAppearance.LineColor; } }
        public Color EdgeColor { get { return objectAppearance.EdgeColor; } }
        public int LineWidth { get { return objectAppearance.LineWidth; } }
        public Font SelectedFont { get { return annotationConfig.SelectedFont; } }
        public Color BackgroundColor { get { return annotationConfig.BackgroundColor; } }
        public Color BorderColor { get { return annotationConfig.BorderColor; } }
        public Color TextColor { get { return annotationConfig.TextColor; } }
    }
}
