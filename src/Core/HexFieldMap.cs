using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Grounds;

namespace GalsaNia.BW.Game.Core
{
	/// <summary>
	/// Hex layer spezialised for containing information about the underlying terrain of a hex.
	/// This includes resources and the general terrain (forest, mountains ...).
	/// </summary>
	/// 
	public class HexFieldMap : HexMapLayer
	{
		public GroundDefinitions GroundDefinitions
		{ 
			get 
			{
				return _groundDefs;
			} 
		}

		/// <summary>
		/// The ground definitions.
		/// </summary>
		private GroundDefinitions _groundDefs = new GroundDefinitions();
		/// <summary>
		/// Initializes a new instance of the <see cref="GalsaNia.BW.Game.Core.HexFieldMap"/> class using the given ground definitions.
		/// </summary>
		/// <param name="groundDefs">The ground definitions.</param>
		/// 
		public HexFieldMap (GroundDefinitions groundDefs)
		{
			this._groundDefs = groundDefs;
		}
		/// <summary>
		/// Replaces the field's ground with its damage successor; a successor of zero or below
		/// leaves the field unchanged and sends no broadcast.
		/// </summary>
		public void DamageField( Hex hex )
		{
			int groundcode = this[hex];				// read groundId of hex
			GroundDefinition groundDef = _groundDefs.GetEntry(groundcode);	// lookup Def
			int successorId = groundDef.DamageSuccessor;
			if( successorId>0 ){
				// Listeners are notified only when the ground id actually changed.
				this [hex] = successorId;			// assign successorId to groundId layer
				BroadcastChanges ();
			}
		}
		
		/// <summary>
		/// Looks up the definition of the ground id stored at the given position.
		/// </summary>
		public GroundDefinition GetGroundDefinitionOfField( Hex pos )
		{
			int groundcode = GetData (pos.X, pos.Y);
			return _groundDefs.GetEntry (groundcode);
		}		
	}
}
