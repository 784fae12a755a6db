/*
 * Popup placement values with explicit numbers that are not sequential, so each value must stay as
 * written.
 */
namespace GooglePlayGames.BasicApi
{
	public enum Gravity
	{
		TOP    = 48, 
		BOTTOM = 80, 
		LEFT   = 3, 
		RIGHT  = 5, 
		CENTER_HORIZONTAL = 1, 
	}
}
