using App.Drawing;

namespace Match3.Extension
{
	/// <summary>
	/// The match-3 board scene object, whose field is the CellGrid tile board, under its type
	/// name; Registry.NodeFactory asks it for the class of a board node it reads.
	/// </summary>
	public class BoardNodeFactory : Components2.Registry<SceneObject>
	{
		public BoardNodeFactory()
			: base("Match3.Nodes")
		{
			RegisterType<Match3.Scene.BoardScene>(new Match3.Scene.BoardScene().GetTypeName());
		}
	}
}
