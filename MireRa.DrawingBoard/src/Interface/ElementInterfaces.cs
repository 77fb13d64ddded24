using System;
using System.Xml.Linq;

namespace MireRa.DrawingBoard.Interface
{
    /// <summary>
    /// Content of a DesignerItem that writes itself into the page file and reads itself back.
    /// </summary>
    public interface IElementControl
    {
        XElement Save(XElement rawitem);

        IElementControl Load(XElement item, bool isEdited = false);
    }

    /// <summary>
    /// Content that shows a file copied into the course's Resources folder, by that file name.
    /// </summary>
    public interface IResource
    {
        string ResourceName { get; set; }
    }

    /// <summary>
    /// Content that (re)opens its resource after it was put back on the page (undo, control swap).
    /// </summary>
    public interface ILoadControl
    {
        void LoadResource();
    }

    /// <summary>
    /// Content that holds players, hosts or bitmaps to let go of when it leaves the page.
    /// </summary>
    public interface IDeleteRelease
    {
        void ReleaseObject();
    }

    /// <summary>
    /// Content told when its DesignerItem is selected or unselected.
    /// </summary>
    public interface ISelectControl
    {
        void Selected();

        void UnSelected();
    }

    /// <summary>
    /// Content whose text is rescaled to the item size.
    /// </summary>
    public interface IScaleControl
    {
        void SetRichTextBoxScale();
    }

    /// <summary>
    /// Content that acts on a double click of its DesignerItem.
    /// </summary>
    public interface IDoubleClickBehavior
    {
        void OnDoubleClick();
    }

    /// <summary>
    /// Undo/redo store of a page.
    /// </summary>
    public interface IUndoRedo
    {
        void Undo(int level);

        void Redo(int level);
    }

    /// <summary>
    /// Media content (audio, video, Flash) played or stopped with the page.
    /// </summary>
    public interface IPlayStop
    {
        bool IsLoop { get; set; }

        bool IsAutoPlay { get; set; }

        /// <summary>
        /// Keeps playing when the page is left.
        /// </summary>
        bool IsOverPage { get; set; }

        /// <summary>
        /// Page to go to when playing ends.
        /// </summary>
        int PlanPage { get; set; }

        /// <summary>
        /// False while playing, so the item is not deleted under the player.
        /// </summary>
        bool CanDelete { get; }

        void StopAtPlayMode();

        void AutoPlayMode(bool iseduaudio = false);
    }
}
