/*
 * Provides a single shared DialogManager, created by the static constructor.
 */
using Dialogue;
namespace Singletons {
	public class DefaultState : DialogManager
	{
		public static readonly DefaultState Instance;
		
		protected DefaultState() {
		}
		
		static DefaultState() {
			Instance = new DefaultState();
		}
	}
}
