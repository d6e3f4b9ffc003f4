/*
 * Render layers with explicit values; FILL_BARS, 5, is declared after 6 and 7, so declaration
 * order does not follow value.
 */
namespace Enums
{
	public enum RenderLayerEnum 
	{
		NONE = 0,
		DEFAULT = 1,
		LIGHTED = 2,
		FILL_DISABLED = 3,
		FILL_HIGHLIGHTED = 4,
		HIGHLIGHT_YELLOW = 6,
		HIGHLIGHT_GREEN = 7,
		FILL_BARS = 5,
	}
}
