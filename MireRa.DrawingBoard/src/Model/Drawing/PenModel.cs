using System;
using System.Windows.Media;

namespace MireRa.DrawingBoard.Model.Drawing
{
    /// <summary>
    /// Colour and thickness of the board pen (Course.PModel).
    /// </summary>
    public class PenModel : ObservableObject
    {
        private Color _penColor = Colors.Black;
        private double _penThickness = 2;

        public Color PenColor
        {
            get { return _penColor; }
            set
            {
                if (_penColor == value) return;
                _penColor = value;
                OnPropertyChanged("PenColor");
            }
        }

        public double PenThickness
        {
            get { return _penThickness; }
            set
            {
                if (_penThickness == value) return;
                _penThickness = value;
                OnPropertyChanged("PenThickness");
            }
        }
    }

    /// <summary>
    /// One eraser choice of the eraser list (Erasers).
    /// </summary>
    public class Eraser
    {
        public int Id { get; set; }

        public string ImagePath { get; set; }
    }
}
