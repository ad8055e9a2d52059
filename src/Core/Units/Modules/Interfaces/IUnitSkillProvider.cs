/*
 * Adds its skills to a list supplied by the caller.
 */
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Modules.Interfaces
{
    public interface IUnitSkillProvider
    {
        void CollectSkills(List<IUnitSkill> result);
    }
}
