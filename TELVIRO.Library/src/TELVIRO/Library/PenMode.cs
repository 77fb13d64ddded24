/*
 * Pen modes with explicit values: Pen 1, Mouse 2, Stroke 3; since none is 0, a default PenMode
 * matches no named member.
 */
namespace TELVIRO.Library
{
	public enum PenMode
	{
		Mouse = 2,
		Pen = 1,
		Stroke = 3
	}
}
