// Stand-in for the engine's script attributes (inspector hints; nothing reads them here).
using System;

namespace UnityEngine
{
	[AttributeUsage (AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		public RequireComponent (Type requiredComponent) { type = requiredComponent; }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// menuName is dropped; Unity's attribute keeps it as componentMenu.
		/// </summary>
		public AddComponentMenu (string menuName) { }
	}
}
