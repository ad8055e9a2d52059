/*
 * Reads and writes UnitSelectedTriggerEvent objects, recognised by a type attribute of
 * UnitSelected, with their unit filter kept in a child node named filter. Other node types make
 * Load return null and other events make Save return false, so a loader collection can try its
 * next loader.
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Units.Filter;



namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    class UnitSelectedEventLoader : ILoader<TriggerEvent>
    {
        #region ILoader<TriggerEvent> Members

        public TriggerEvent Load(IGraphSerializer triggerNode)
        {
            if ("UnitSelected" == triggerNode.GetAttribute<string>("type","")) 
            {
                UnitSelectedTriggerEvent unitSelectedTrigger = new UnitSelectedTriggerEvent();                
                IGraphSerializer filterNode = triggerNode.GetChildNode("filter");
                // Without a filter child node, the event keeps whatever UnitFilter it was
                // constructed with.
                if (filterNode!=null)
                    unitSelectedTrigger.UnitFilter = FilterFactory.CreateUnitFilter(filterNode);
           
                return unitSelectedTrigger;

            }
            return null;
        }

        public bool Save(TriggerEvent triggerEvent, IGraphSerializer triggerNode)
        {
            UnitSelectedTriggerEvent unitSelectedTrigger = triggerEvent as UnitSelectedTriggerEvent;
            if (unitSelectedTrigger != null)
            {
                triggerNode.SetAttribute("type", "UnitSelected");
                // Save always creates the filter node, even when UnitFilter is null; what is
                // written then is up to FilterFactory.
                IGraphSerializer filterNode = triggerNode.CreateChildNode("filter");
                FilterFactory.SaveIUnitFilter(filterNode, unitSelectedTrigger.UnitFilter);
               
                return true;

            }
            return false;
         
        }

        public  TriggerEvent  CreateNew()
        {
            return new  UnitSelectedTriggerEvent();
        }
        public string  Name
        {
            // LoaderCollection.CreateNew looks a loader up by this Name.
            get { return "Unit Selected"; }
        }

        #endregion
    }
}
