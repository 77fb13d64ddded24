/*
 * Declares CombinationDataModel, an empty class with only a parameterless constructor.
 */
namespace MireRa.DrawingBoard.Model.Combination
{
    public class CombinationDataModel
    {
        public CombinationDataModel()
        {

        }
    }
}
