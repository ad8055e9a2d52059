using System;

namespace GalsaNia.BW.Game.Core.Grounds {
	/// <summary>
	/// Holds static data defining a particular street.
	/// </summary>
	public class StreetDefinition {
		
		/// <summary>
		/// Construct a new Street Definition.
		/// </summary>
		/// <param name="id">The ID of the Street - used to reference it in other subsystems.</param>
		public StreetDefinition(int id) {
			// Only the ID is set here; Name stays null, the other IDs and MinimapColor stay 0, and
			// BuilderPlaceable stays false until assigned. StreetId's public setter lets it change
			// after construction.
			StreetId = id;
		}


		#region Map-time variables
		/// <summary>
		/// The name of the Street being constructed.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The ID of the Street being constructed.
		/// </summary>
		public int StreetId { get; set; }

		/// <summary>
		/// The ID of the LinkGroupAttribute.
		/// </summary>
		public int LinkGroupId { get; set; }

		/// <summary>
		/// The colour of the street as represented on the minimap.
		/// </summary>
		public UInt32 MinimapColor { get; set; }

		/// <summary>
		/// The ID of the MovecostAttribute.
		/// </summary>
		public int MovecostID { get; set; }

		/// <summary>
		/// If true then this street may be placed by the builder ability.
		/// </summary>
		public bool BuilderPlaceable { get; set; }
		#endregion
		
	}
}
