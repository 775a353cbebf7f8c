/*
 * Declares what the host can ask of a measurement tool: undo and redo with their enabled flags,
 * dialogs, loading, saving and CSV export, deleting or clearing drawn objects, and showing or
 * hiding the overlay, annotations and scaling. It also covers the selected ToolType and the chosen
 * configuration and zoom factor. Changes are reported through three events: configuration, tool
 * type and the undo/redo stack.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PluginInterface
{
    public interface IMeasurementController
    {
        event EventHandler ConfigurationChanged;
        event EventHandler SelectedToolTypeChanged;
        event EventHandler UndoRedoStackChanged;

        bool UndoEnabled { get; }
        bool RedoEnabled { get; }
        bool InitUndoRedoButtons { get; set; }

        bool Undo();
        bool Redo();
        void ShowDataViewDialog();
        void LoadObjects();
        void SaveObjects();
        void SaveCSV();
        void ShowAppearanceDialog();
        void ShowConfigurationsDialog();
        void DeleteSelectedObject();
        void ClearAllObjects();
        bool OverlayVisible { get; set; }
        bool AnnotationsVisible { get; set; }
        bool ScalingVisible { get; set; }
        ToolType SelectedToolType { get; set; }
        bool CustomMeasureTabTabEnabled { get; set; }
        bool CustomConfigurationTabEnabled { get; set; }
        /// <summary>
        /// Configurations and ConfigZoomFactors are read-only string lists, and the current choice
        /// from each is set as a string, not an index.
        /// </summary>
        List<string> Configurations { get; }
        string SelectedConfiguration { get; set; }
        List<string> ConfigZoomFactors { get; }
        string SelectedZoomFactor { get; set; }
        /// <summary>
        /// Scale is exposed as DotsPerPixel together with a UnitsNet length unit, and both are
        /// read-only here.
        /// </summary>
        float DotsPerPixel { get; }
        UnitsNet.Units.LengthUnit Unit { get; }
        bool HardnessAvailable { get; set; }
        ContentAlignment ScalingAlignment { get; set; }
        bool ShowMagnificationConfigControls { get; set; }
        string ConfigTab { get; set; }
        string MeasurementTab { get; set; }

        void InitializeComponent();
    }
}
