/*
 * Reports the spotlight mode and keeps all of EmptyDataControler's fixed answers.
 */
namespace MireRa.RemoteControl.Mark
{
    public class SpotlightDataControler : EmptyDataControler
    {
        public override MarkControlerMode ControlerMode
        {
            get { return MarkControlerMode.Spotlight; }
        }
    }
}
