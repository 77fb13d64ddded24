/*
 * Holds four independent check flags for left, right, center and stretch alignment, and each
 * setter calls OnPropertyChanged with its own property name only when the value differs. Nothing
 * ties the flags together, so several can be true at once unless the caller keeps them exclusive.
 */
using System;
namespace MireRa.DrawingBoard.Model.BasicControlProperty
{
    public class AlignmentModel : ObservableObject
    {
       
        private bool _isAlignLeftChecked;

        public bool IsAlignLeftChecked
        {
            get
            {
                return _isAlignLeftChecked;
            }
            set
            {
                // Equal writes return early, so no notification goes out for a repeated value; the
                // other three setters follow the same pattern.
                if (_isAlignLeftChecked == value) return;
                _isAlignLeftChecked = value;
                // The string must match the property name exactly for bindings to refresh.
                OnPropertyChanged("IsAlignLeftChecked");
            }
        }

        private bool _isAlignRightChecked;

        public bool IsAlignRightChecked
        {
            get
            {
                return _isAlignRightChecked;
            }
            set
            {
                if (_isAlignRightChecked == value) return;
                _isAlignRightChecked = value;
                OnPropertyChanged("IsAlignRightChecked");
            }
        }

        private bool _isAlignCenterChecked;

        public bool IsAlignCenterChecked
        {
            get
            {
                return _isAlignCenterChecked;
            }
            set
            {
                if (_isAlignCenterChecked == value) return;
                _isAlignCenterChecked = value;
                OnPropertyChanged("IsAlignCenterChecked");
            }
        }

        private bool _isAlignStrechChecked;

        public bool IsAlignStrechChecked
        {
            get
            {
                return _isAlignStrechChecked;
            }
            set
            {
                if (_isAlignStrechChecked == value) return;
                _isAlignStrechChecked = value;
                OnPropertyChanged("IsAlignStrechChecked");
            }
        }
    }
   
}
