/*
 * Observable view data for one Chinese-language toolbox resource: its id, image, paragraph,
 * author, birth date, download path, file size and download progress. String setters compare
 * ordinally and doubles with ==, raising a change only for a different value, so repeated progress
 * reports with the same percentage cause no refresh.
 */
namespace MireRa.DrawingBoard.Model.SubjectTools {
  using System;

  /// <summary>
  ///     语文工具箱的Model
  /// </summary>
  public class ChineseToolsModel : ObservableObject {
    /* 当前资源的id */
    private string _coursewareid;
    /* 资源图片名 */
    private string _imgSource = "";
    /* 所属的段落 */
    private string _paragraphName = "";
    /* 作者 */
    private string _author = "";
    /* 出生年月 */
    private string _birthDate = "";
    /* 资源下载路径 */
    private string _filePath;
    /* 文件大小 */
    private double _fileSize;

    /* 下载比例 */
    private double _downloadPercentage;
    /// <summary>
    /// 当前资源的Id
    /// </summary>
    public string Coursewareid {
      // The id is null until assigned, as is FilePath, while the other text fields start as empty
      // strings, so bindings to those fields show blank text rather than null.
      get { return _coursewareid; }
      set {
        // Ordinal comparison means "ABC" and "abc" count as different ids.
        if (string.Equals(_coursewareid, value, StringComparison.Ordinal)) {
          return;
        }
        _coursewareid = value;
        OnPropertyChanged(nameof(Coursewareid));
      }
    }

    /// <summary>
    /// 图片资源
    /// </summary>
    public string ImgSource {
      get { return this._imgSource; }
      set {
        if (string.Equals(this._imgSource, value, StringComparison.Ordinal)) {
          return;
        }
        this._imgSource = value;
        this.OnPropertyChanged("ImgSource");
      }
    }

    /// <summary>
    /// 段落名称
    /// </summary>
    public string ParagraphName {
      get { return this._paragraphName; }
      set {
        if (string.Equals(this._paragraphName, value, StringComparison.Ordinal)) {
          return;
        }
        this._paragraphName = value;
        this.OnPropertyChanged("ParagraphName");
      }
    }

    /// <summary>
    /// 作者姓名或者古诗词作者
    /// </summary>
    public string Author {
      get { return this._author; }
      set {
        if (string.Equals(this._author, value, StringComparison.Ordinal)) {
          return;
        }
        this._author = value;
        this.OnPropertyChanged("Author");
      }
    }

    /// <summary>
    /// 作者出生年月
    /// </summary>
    public string BirthDate {
      get { return this._birthDate; }
      set {
        if (string.Equals(this._birthDate, value, StringComparison.Ordinal)) {
          return;
        }
        this._birthDate = value;
        this.OnPropertyChanged("BirthDate");
      }
    }

    /// <summary>
    /// 古诗词（储备资源的地址）
    /// </summary>
    public string FilePath {
      get { return _filePath; }
      set {
        if (string.Equals(this._filePath, value, StringComparison.Ordinal)) {
          return;
        }
        this._filePath = value;
        this.OnPropertyChanged("FilePath");
      }
    }

    /// <summary>
    /// 文件大小
    /// </summary>
    public double FileSize {
      get { return this._fileSize; }
      set {
        // No range is enforced on the file size: any double, including a negative one, is stored,
        // and NaN notifies on every assignment because it never equals itself.
        if (this._fileSize == value) {
          return;
        }
        this._fileSize = value;
        this.OnPropertyChanged("FileSize");
      }
    }

    /// <summary>
    /// 下载比例
    /// </summary>
    public double DownloadPercentage {
      get { return _downloadPercentage; }
      set {
        // Every distinct value notifies: going from 0.5 to 0.5 is ignored, while going from 0.5 to
        // 0.51 raises DownloadPercentage.
        if (this._downloadPercentage == value) {
          return;
        }
        this._downloadPercentage = value;
        this.OnPropertyChanged("DownloadPercentage");
      }
    }
  }
}
