/*
 * Names the valve link's one own attribute, Active, as index 1.
 */
namespace Connections
{
	public enum ValveLinkAttribute { Active = 1 }
}
