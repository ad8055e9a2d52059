/*
 * Carries a campaign node's display text, target address and image details as string properties,
 * each a direct pass-through to its own private field.
 */
using System.Xml.Serialization;

namespace GalsaNia.BW.Game.Core.Maps
{
  public class CampaignLink : CampaignNode
  {
    private string _Title;
    private string _Label;
    private string _ButtonText;
    private string _Address;
    private string _ImageName;
    private string _ImageType;

    public string Title
    {
      get {return _Title;}
      set {_Title = value;}
    }

    public string Label
    {
      get {return _Label;}
      set {_Label = value;}
    }

    public string ButtonText
    {
      get {return _ButtonText;}
      set {_ButtonText = value;}
    }

    public string Address
    {
      get {return _Address;}
      set {_Address = value;}
    }

    public string ImageName
    {
      get {return _ImageName;}
      set {_ImageName = value;}
    }

    /// <summary>
    /// Stored apart from ImageName with no check that the two agree; null or empty values pass
    /// through unchanged.
    /// </summary>
    public string ImageType
    {
      get {return _ImageType;}
      set {_ImageType = value;}
    }
  }
}
