using System;
using System.Windows.Media.Animation;

namespace MireRa.DrawingBoard.Core.Model
{
    /// <summary>
    /// One animation of one item on a page. Models sharing AnimationIndex form a group that plays
    /// together (AnimationService); ItemStoryboard holds the timeline built for a preview.
    /// </summary>
    public class AnimationModel : ObservableObject
    {
        private int _animationIndex = 1;
        private string _animationName = "无";
        private AnimationType _animationType;
        private bool _isFocused;

        public int AnimationIndex
        {
            get { return _animationIndex; }
            set
            {
                if (_animationIndex == value) return;
                _animationIndex = value;
                OnPropertyChanged("AnimationIndex");
            }
        }

        public string AnimationName
        {
            get { return _animationName; }
            set
            {
                if (string.Equals(_animationName, value, StringComparison.Ordinal)) return;
                _animationName = value;
                OnPropertyChanged("AnimationName");
            }
        }

        public AnimationType AnimationType
        {
            get { return _animationType; }
            set
            {
                if (_animationType == value) return;
                _animationType = value;
                OnPropertyChanged("AnimationType");
            }
        }

        /// <summary>
        /// The item the animation plays on.
        /// </summary>
        public DesignerItem AnimationItem { get; set; }

        /// <summary>
        /// Name of the item as shown in the animation list.
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// The item's own storyboard; CaseAnimation adds its timeline here.
        /// </summary>
        public Storyboard ItemStoryboard { get; } = new Storyboard();

        /// <summary>
        /// Marks the model whose group is playing in the animation list.
        /// </summary>
        public bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                if (_isFocused == value) return;
                _isFocused = value;
                OnPropertyChanged("IsFocused");
            }
        }
    }
}
