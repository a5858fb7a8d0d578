namespace NorneVia.Droid
{
	/// <summary>
	/// Ids of the resources in this folder, numbered as Android's resource packager numbers them.
	/// </summary>
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int cyclingIcon = 0x7f020000;
		}

		public partial class Layout
		{
			public const int CustomInfoWindow = 0x7f030000;
		}

		public partial class Raw
		{
			public const int NorneVia = 0x7f040000;
		}

		public partial class Id
		{
			public const int cyclingIcon = 0x7f050000;
			public const int lblPinContent = 0x7f050001;
			public const int lblPinTitle = 0x7f050002;
		}
	}
}
