/*
 * Holds the content of one slide placeholder as observable properties: its plain text, its title,
 * subtitle and body as XML elements, up to three image strings and one video string. Each setter
 * returns early on an equal value and otherwise stores it and calls OnPropertyChanged with the
 * property name. Strings are compared ordinally and XElements by reference.
 */
namespace MireRa.DrawingBoard.Model.PlateControls {
  using System;
  using System.Xml.Linq;
  using MireRa.DrawingBoard.Model.RichEditorBox;

  /// <summary>
  /// PlateControlInfo 占位符的基本信息【PPT】
  /// </summary>
  public class PlateControlInfo : ObservableObject {
    /* 占位符的纯文本内容 */
    private string titleText;

    /// <summary>
    /// XElement does not override Equals, so the Title, SubTitle and Content setters treat any
    /// different element instance as a change, even when its XML is identical.
    /// </summary>
    private XElement title;
    private XElement subTitle;
    private XElement content;
    private string firstImage;
    private string secondImage;
    private string thirdImage;
    private string firstMovie;

    /// <summary>
    /// 占位符纯文本内容
    /// </summary>
    public string TitleText {
      get {
        return this.titleText;
      }
      set {
        // The check runs on the raw value before the empty-to-null step, so assigning "" while the
        // field is already null still stores null and raises TitleText again.
        if (string.Equals(titleText, value, StringComparison.Ordinal)) {
          return;
        }
        this.titleText = value;
        // Empty text is normalised to null, so readers see either null or non-empty text, never
        // "".
        if (titleText == "") {
          titleText = null;
        }
        this.OnPropertyChanged("TitleText");
      }
    }

    /* Title标题 */
    public XElement Title {
      get { return this.title; }
      set {
        if (Equals(this.title, value)) {
          return;
        }
        this.title = value;
        this.OnPropertyChanged("Title");
      }
    }

    /* subTitle副标题 */
    public XElement SubTitle {
      get { return this.subTitle; }
      set {
        if (Equals(this.subTitle, value)) {
          return;
        }
        this.subTitle = value;
        this.OnPropertyChanged("SubTitle");
      }
    }

    /* Content内容 */
    public XElement Content {
      get { return this.content; }
      set {
        if (Equals(this.content, value)) {
          return;
        }
        this.content = value;
        this.OnPropertyChanged("Content");
      }
    }

    /* 图片1 */
    public string FirstImage {
      get { return this.firstImage; }
      set {
        // The comparison is ordinal, so a path that differs only in letter case still counts as a
        // change.
        if (string.Equals(this.firstImage, value, StringComparison.Ordinal)) {
          return;
        }
        this.firstImage = value;
        this.OnPropertyChanged("FirstImage");
      }
    }

    /* 图片2 */
    public string SecondImage {
      get { return this.secondImage; }
      set {
        if (string.Equals(this.secondImage, value, StringComparison.Ordinal)) {
          return;
        }
        this.secondImage = value;
        this.OnPropertyChanged("SecondImage");
      }
    }

    /* 图片3 */
    public string ThirdImage {
      get { return this.thirdImage; }
      set {
        if (string.Equals(this.thirdImage, value, StringComparison.Ordinal)) {
          return;
        }
        this.thirdImage = value;
        this.OnPropertyChanged("ThirdImage");
      }
    }

    /* 视频资源 */
    public string FirstMovie {
      get { return this.firstMovie; }
      set {
        if (string.Equals(this.firstMovie, value, StringComparison.Ordinal)) {
          return;
        }
        this.firstMovie = value;
        this.OnPropertyChanged("FirstMovie");
      }
    }
  }
}
