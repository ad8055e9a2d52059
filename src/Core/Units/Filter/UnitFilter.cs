namespace GalsaNia.BW.Game.Core.Units.Filter
{
    /// <summary>
    /// Matches units by template name and team; an unset criterion matches any unit.
    /// </summary>
    public class UnitFilter : IUnitFilter
    {
        public string TemplateName { get; set; }
        public int? TeamId { get; set; }

        public bool Match(Unit unit)
        {
            if (unit == null)
                return false;
            if (!string.IsNullOrEmpty(TemplateName) && (unit.Template == null || unit.Template.Name != TemplateName))
                return false;
            if (TeamId.HasValue && unit.Team != TeamId.Value)
                return false;
            return true;
        }
    }
}
