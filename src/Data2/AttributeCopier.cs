/*
 * Replaces one holder's user attributes with another's. The destination is emptied first, then
 * each key the source enumerates is copied if the source still returns a value for it.
 */
namespace Data2
{
	using System.Collections.Generic;

	public static class AttributeCopier
	{
		public static void CopyUserAttributes(IUserAttributeHolder source, IUserAttributeHolder destination)
		{
			destination.RemoveAllUserAttributes();
			System.Collections.Generic.IEnumerator<string> keys = source.GetUserAttributeEnumerator();
			while (keys.MoveNext()) {
				string key = keys.Current;
				string value;
				if (!source.TryGetUserAttribute(key, out value)) {
					continue;
				}
				destination.SetUserAttribute(key, value);
			}
		}
	}
}
