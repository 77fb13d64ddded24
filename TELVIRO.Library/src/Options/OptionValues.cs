/*
 * Holds a mutable pair of an integer value and an enabled flag, which start as 0 and false.
 */
namespace Options 
{ 
    class OptionValues 
    { 
        public int Value; 
        public bool Enabled; 
    } 
}
