/*
 * Map creates and owns the per-map layers, resizes them together and passes change broadcasts on
 * to the ones it tracks. The trigger, unit, map object, navigation, ground and street layers join
 * one change-tracker list. Visibility, highlights and the airborne overlay are built after them
 * and stay out of that list. Loading is bracketed by BeginLoad and EndLoad, which hold back
 * visibility broadcasts, drop changes recorded during the load and then raise OnMapLoaded.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Grounds;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Highlights;
using GalsaNia.BW.Game.Core.Layers;

namespace GalsaNia.BW.Game.Core {
  public class Map {
    public event EventHandler                  OnMapLoaded    { add { OnMapLoadedInvoker += value;    } remove { OnMapLoadedInvoker -= value;    } }
    public event EventHandler<HexEventArgs>    HexSelected    { add { HexSelectedInvoker += value;    } remove { HexSelectedInvoker -= value;    } }
    public event EventHandler<HexEventArgs>    HexHovered     { add { HexHoveredInvoker += value;     } remove { HexHoveredInvoker -= value;     } }
    public event EventHandler<HexEventArgs>    HexFocused     { add { HexFocusedInvoker += value;     } remove { HexFocusedInvoker -= value;     } }
    /// <summary>
    /// Backing delegates that the custom accessors above add to and remove from; they stay null
    /// while nobody subscribes, so each raising method checks for null first.
    /// </summary>
    private EventHandler                       OnMapLoadedInvoker;
    private EventHandler<HexEventArgs>         HexSelectedInvoker;
    private EventHandler<HexEventArgs>         HexHoveredInvoker;
    private EventHandler<HexEventArgs>         HexFocusedInvoker;

    public UnitLayer                           Units          { get; private set; }
    public MapObjectLayer                      MapObjectLayer { get; private set; }
    public HexFieldMap                         Grounds        { get; private set; }
    public StreetLayer                         Streets        { get; private set; }
    public NavLayer                            Navigation     { get; private set; }
    /// <summary>
    /// Alias that returns the same NavLayer instance as Navigation.
    /// </summary>
    public NavLayer                            Nav            { get { return Navigation; } }
    public VisibilityLayerCollection           Visibility     { get; private set; }
    public HighlightManager                    Highlights     { get; private set; }
    public TriggerLayer                        Trigger        { get; private set; }
    public Overlay                             AirborneUnitOverlay{ get; private set; }

    private AreaChangeTrackerList _changeTracking = new AreaChangeTrackerList();

    public Map( GroundDefinitions groundDefs, StreetDefinitions streetDefs, GameProcessor processor ) {
      // Trigger is built first because UnitLayer and VisibilityLayerCollection take it in their
      // constructors; Visibility also needs Grounds and Overlay needs Highlights, so moving these
      // lines would hand null to those constructors.
      Trigger = new TriggerLayer( processor );
      _changeTracking.Add( Trigger );

      Units = new UnitLayer( Trigger );
      _changeTracking.Add( Units );

      MapObjectLayer = new MapObjectLayer();
      _changeTracking.Add( MapObjectLayer );

      Navigation = new NavLayer();
      _changeTracking.Add( Navigation );

      Grounds = new HexFieldMap( groundDefs );
      _changeTracking.Add( Grounds );

      Streets = new StreetLayer( streetDefs );
      _changeTracking.Add( Streets );

      Visibility = new VisibilityLayerCollection( Grounds, Trigger, processor );
      Highlights = new HighlightManager( processor );

      AirborneUnitOverlay = new Overlay( Highlights );

      processor.TurnStarted += new EventHandler<GameProcessorEventArgs>( OnTurnStarted );
    }

    void OnTurnStarted( object sender, GameProcessorEventArgs e ) {
    }

    public void SetSize( int width, int height ) {
      // Width and Height start at 0, so SetSize(0, 0) on a new map returns here and resizes no
      // layer.
      if ( width == Width && height == Height )
        return;
      Width = width;
      Height = height;
      Grounds.SetSize( width, height );
      Streets.SetSize( width, height );
      Units.SetSize( width, height );
      MapObjectLayer.SetSize( width, height );
      Navigation.SetSize( width, height );
      Visibility.SetSize( width, height );
      Trigger.SetSize( width, height );
    }

    public IEnumerable<Hex> Hexes {
      get {
        // Enumeration is lazy and goes column by column: a 2x3 map yields (0,0), (0,1), (0,2),
        // (1,0), (1,1), (1,2), creating a new Hex each time.
        for ( int x = 0 ; x < Width ; x++ ) {
          for ( int y = 0 ; y < Height ; y++ ) {
            yield return new Hex( x, y );
          }
        }
      }
    }

    public void BroadcastChanges() {
      // Only the six layers added in the constructor are asked to broadcast; Visibility and
      // Highlights are not in this list.
      foreach ( var layer in _changeTracking ) {
        layer.BroadcastChanges();
      }
    }

    public void EndLoad() {
      foreach ( var layer in _changeTracking ) {
        // Changes recorded while loading are discarded, so they are never broadcast afterwards.
        layer.ForgetChanges();
      }
      if ( OnMapLoadedInvoker != null ) OnMapLoadedInvoker.Invoke( this, EventArgs.Empty );
      // Visibility broadcasting resumes only after the OnMapLoaded handlers have run.
      Visibility.BlockBroadcasting = false;
    }

    public void BeginLoad() {
      // EndLoad is the only place in this class that sets the flag back, so each BeginLoad needs a
      // matching EndLoad.
      Visibility.BlockBroadcasting = true;
    }

    public int                                 Width          { get; private set; }
    public int                                 Height         { get; private set; }

    public void SelectHex( Hex hex ) {
      if ( hex != null && HexSelectedInvoker != null )
        HexSelectedInvoker.Invoke( this, new HexEventArgs( hex ) );
    }

    internal void HoverHex( Hex hex ) {
      if ( hex != null && HexHoveredInvoker != null )
        HexHoveredInvoker.Invoke( this, new HexEventArgs( hex ) );
    }

    public IAreaChangeTracker OverallChangeTracker {
      // The list itself serves as one combined tracker over all the tracked layers.
      get { return _changeTracking; }
    }

    internal void FocusField( Hex hex ) {
      // Unlike SelectHex and HoverHex, this passes a null hex on to the handlers.
      if ( HexFocusedInvoker != null )
        HexFocusedInvoker( this, new HexEventArgs( hex ) );
    }

    public bool IsOnMap( Hex hex ) {
      // The upper bounds are exclusive: on a 10x8 map (9,7) is on the map and (10,0) is not.
      return hex.X >= 0 && hex.Y >= 0 && hex.X < Width && hex.Y < Height;
    }
  }
}
