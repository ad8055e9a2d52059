/*
 * Reads one manifest node into ground and street definitions and adds them to the two registries
 * given to the constructor. LoadManifest first maps each texture child's name to its path. It then
 * builds one ground definition per ground child, using the path of the texture named by its
 * basetex attribute. Last, it builds one street definition per street child. Both kinds of
 * definition turn their minimapColor text into a packed uint through ColorFromString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GalsaNia.BW.Game.Core.Resources;


namespace GalsaNia.BW.Game.Core.Grounds
{
	public class GroundLoader : IManifestLoader
	{
		private GroundDefinitions _groundDefs;
		private StreetDefinitions _streetDefs;

		public GroundLoader( GroundDefinitions groundDefs, StreetDefinitions streetDefs)
		{
			_groundDefs = groundDefs;
			_streetDefs = streetDefs;
		}

		private GroundDefinition LoadSingleDefintion( IGraphSerializer groundElement, string path )
		{
			GroundDefinition groundDef = new GroundDefinition();


			groundDef.Name = groundElement.GetAttribute<string>("name", null);
			groundDef.MapID = groundElement.GetAttribute<int>("mapid", 0);
			groundDef.TexturePath = path;
			groundDef.Type = groundElement.GetAttribute<string>("type", null);
			groundDef.JamFactor = groundElement.GetAttribute<int>("jamfactor", 0);
			groundDef.MovecostID = groundElement.GetAttribute<int>("movecostid",0);
			string minimapColorString = groundElement.GetAttribute<string>("minimapColor", null);
			groundDef.MinimapColor = ColorFromString(minimapColorString);
			// Parsing with the invariant culture reads "0.5" the same under any locale;
			// duststrength must be present, since its default is null.
			groundDef.DustStrength = float.Parse(groundElement.GetAttribute<string>("duststrength", null), CultureInfo.InvariantCulture);
			// A successor of -1 means none, because HexFieldMap.DamageField only swaps the ground
			// when the successor is above zero.
			groundDef.DamageSuccessor = groundElement.GetAttribute<int>("damageSuccessor", -1);
			groundDef.BuilderPlaceable = groundElement.GetAttribute<bool>("placeable", true);
				
			return groundDef;
		
		}

		private uint ColorFromString (string colorString )
		{
			// The string needs at least four comma-separated numbers. The fourth goes to the top
			// byte, then the first, second and third, so "10,20,30,255" packs to 0xFF0A141E.
			string[] colorNumbers = colorString.Split(new char[]{','});
			uint color = (uint.Parse(colorNumbers[3]) << 24) |
						(uint.Parse(colorNumbers[0]) << 16) | 
						(uint.Parse(colorNumbers[1]) << 8) | 
							uint.Parse(colorNumbers[2]);
			return color;
		}

		public void LoadManifest (IGraphSerializer hexSetElement)
		{
			Dictionary<string, string> groundTex = new Dictionary<string, string> ();
			foreach (IGraphSerializer texElement in hexSetElement.GetChildNodes("texture")) {
				string texName = texElement.GetAttribute<string>("name", null);
				string texPath = texElement.GetAttribute<string> ("path", null);
				// If a texture name appears twice, the later path replaces the earlier one.
				groundTex [texName] = texPath;
			}

			foreach (IGraphSerializer groundElement in hexSetElement.GetChildNodes("ground")) {

				string baseTexPath = null;
				string baseTexName = groundElement.GetAttribute<string>("basetex", null);
				// A basetex name with no matching texture leaves the path null.
				if (groundTex.ContainsKey (baseTexName))
					baseTexPath = groundTex [baseTexName];

				_groundDefs.AddDefinition(LoadSingleDefintion( groundElement, baseTexPath ));
			}
			
			foreach (IGraphSerializer streetElement in hexSetElement.GetChildNodes("street")) {
				_streetDefs.AddDefinition(LoadSingleStreetDefinition(streetElement));
			}
		}

		private StreetDefinition LoadSingleStreetDefinition(IGraphSerializer streetElement)
		{
			int streetId = streetElement.GetAttribute<int>("streetid", 0);
			string name = streetElement.GetAttribute<string>("name", null);
			string colorString = streetElement.GetAttribute<string>("minimapColor", null);
			int linkGroup= streetElement.GetAttribute<int>("linkgroupid", 0);
			int movecost = streetElement.GetAttribute<int>("movecostid", 0);
			return new StreetDefinition(streetId)
			{
				Name = name,
				LinkGroupId = linkGroup,
				MinimapColor = ColorFromString(colorString),
				MovecostID = movecost,
				BuilderPlaceable = streetElement.GetAttribute<bool>("placeable", true)
			};
		}

	}
}
