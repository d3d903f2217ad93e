using System.Collections.Generic;

namespace Model
{
	/// <summary>
	/// Attribute indexes of Procedure.
	/// </summary>
	public enum ProcedureAttribute
	{
		NameAttributeIndex = 0,
	}

	/// <summary>
	/// Attribute indexes of FolderNode.
	/// </summary>
	public enum FolderAttribute
	{
		Key = 0,
	}

	/// <summary>
	/// Attribute indexes of VariableNode.
	/// </summary>
	public enum VariableNodeAttribute
	{
		Name = 0,
		Type = 1,
	}

	/// <summary>
	/// Name-to-entry tables that Block builds on first use: ktz for Allocate, kua for CanContain.
	/// </summary>
	internal static class NodeTypeCache
	{
		internal static Dictionary<string, int> ktz;
		internal static Dictionary<string, int> kua;
	}
}
