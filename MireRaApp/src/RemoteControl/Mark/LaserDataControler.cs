/*
 * Reports the laser mode and keeps all of EmptyDataControler's fixed answers.
 */
namespace MireRa.RemoteControl.Mark
{
    public class LaserDataControler : EmptyDataControler
    {
        public override MarkControlerMode ControlerMode
        {
            get { return MarkControlerMode.Laser; }
        }
    }
}
