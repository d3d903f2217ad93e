/*
 * Names the gear link's ratio attribute as index 1.
 */
namespace Gearing
{
	public enum GearLinkAttribute { ratio = 1 }
}
