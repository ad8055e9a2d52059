using GalsaNia.BW.Game.Core.MapObjects;

namespace GalsaNia.BW.Game.Core.Actions
{
    /// <summary>
    /// Removes the event's map object (its follow-up takes its place); works unregistered.
    /// </summary>
    public class RemoveMapObject : GalsaNia.BW.Game.Core.Triggers.Action
    {
        public override void Execute(Triggers.IEventContext e)
        {
            MapObject mapObject = e.GetValue<MapObject>("mapobject");
            if (mapObject != null)
                mapObject.Remove();
        }

        public override string ToString()
        {
            return "Remove the map object";
        }
    }
}
