namespace Maze.Views
{
	public enum NeuronLinkViewAttribute { Style = 1 }

	/// <summary>Which side of a neuron link a view stands for.</summary>
	public enum Direction : short { Input0, Input1 }
}
