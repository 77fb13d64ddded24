/*
 * Backs one plate control: it stores the control type and its designer item as plain fields, and
 * exposes the placeholder visibility and the PlateControlModel as properties that raise change
 * notifications only when the value actually changes. A themed instance copies the theme's font
 * settings into a new model.
 */
using System;
using System.Windows;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Model.PlateControls;
using MireRa.DrawingBoard.Model.Themes;

namespace MireRa.DrawingBoard.BasicElements.PlateControls.ViewModel
{
  public class PlateControlViewModel : ObservableObject
  {
    /// <summary>
    /// These public fields raise no notification; PlateTextControl reads both during text changes.
    /// </summary>
    public PlateControlType ControlExtendType;
    private Visibility _recVisibility;
    private PlateControlModel plateControlModel;
    public DesignerItem designerItem;

    public Visibility RecVisibility
    {
      get
      {
        return this._recVisibility;
      }
      set
      {
        if (this._recVisibility == value)
          return;
        this._recVisibility = value;
        this.OnPropertyChanged("RecVisibility");
      }
    }

    public PlateControlModel PlateControlModel
    {
      get
      {
        // Created lazily, so the getter never returns null even after null is assigned.
        if (this.plateControlModel == null)
          this.plateControlModel = new PlateControlModel();
        return this.plateControlModel;
      }
      set
      {
        if (object.Equals(this.plateControlModel, value))
          return;
        this.plateControlModel = value;
        this.OnPropertyChanged("PlateControlModel");
      }
    }

    public PlateControlViewModel()
    {
    }

    public PlateControlViewModel(ThemePlateModel themePlateInfo)
    {
      this.ControlExtendType = themePlateInfo.PlateType;
      this.plateControlModel = new PlateControlModel();
      this.plateControlModel.TextFontModel.AutoChangeFamily = false;
      this.plateControlModel.TextFontModel.AutoChangeFontSize = false;
      this.plateControlModel.TextFontModel.FontAlign = themePlateInfo.TextFont.FontAlign;
      // FontAligns keeps the string form of the same alignment.
      this.plateControlModel.TextFontModel.FontAligns = themePlateInfo.TextFont.FontAlign.ToString();
      this.plateControlModel.TextFontModel.FontFamily = themePlateInfo.TextFont.FontFamily;
      this.plateControlModel.TextFontModel.FontSize = themePlateInfo.TextFont.FontSize;
      this.plateControlModel.TextFontModel.FontForeground = themePlateInfo.TextFont.FontForeground;
    }
  }
}
