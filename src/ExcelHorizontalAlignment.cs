/*
 * Horizontal cell alignments; Center, not General, is the zero default value.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public enum ExcelHorizontalAlignment
	{
		Center = 0,
		Distributed,
		Fill,
		General,
		Justify,
		Left,
		Right
	}
}
