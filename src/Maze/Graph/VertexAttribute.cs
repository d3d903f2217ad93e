/*
 * Vertex attribute indexes: Position 0, IsActive 1 and Connections 2.
 */
namespace Maze.Graph
{
	public enum VertexAttribute { Position, IsActive, Connections }
}
