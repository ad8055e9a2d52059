/*
 * Builds an Aura from a name and attaches the property modifiers that name stands for. Each
 * modifier pairs a property name with an operation (SET, MULTIPLY or ADD) and a float value. An
 * unknown name still returns an Aura with that name but no modifiers. Of all the cases, only
 * stunned sets a Duration here.
 */
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units.Properties;
using GalsaNia.BW.Game.Core.Utils;



namespace GalsaNia.BW.Game.Core.Units.Properties
{
 public  class AuraFactory
    {

    public   Aura CreateAuraByName(string name)
        {
            Aura a = new Aura(name);
            switch (name)
            {
                case "god":
                    // god uses SET for attack power and armor, so these values do not scale with
                    // the unit's own.
                    addAuraPropertyMod(a, "attackpower", PropertyModifierOperation.SET, 10);
                    addAuraPropertyMod(a, "armor", PropertyModifierOperation.SET, 1);
                    break;
                case "stunned":
                    // stunned has a Duration of 1 and uses a factor of 0 for movement points,
                    // attack power and conquer power.
                    a.Duration = 1;
                    addAuraPropertyMod(a, "movementPoints", PropertyModifierOperation.MULTIPLY, 0);
                    addAuraPropertyMod(a, "attackpower", PropertyModifierOperation.MULTIPLY, 0);
                    addAuraPropertyMod(a, "conquerpower", PropertyModifierOperation.MULTIPLY, 0);
                    
                    break;
                case "loaded":
                    // loaded uses a factor of 0 for attack power and for mayselfinteract.
                    addAuraPropertyMod(a, "attackpower", PropertyModifierOperation.MULTIPLY, 0);
                    addAuraPropertyMod(a, "mayselfinteract", PropertyModifierOperation.MULTIPLY, 0);
                    break;
                case "deployed":
                    addAuraPropertyMod(a, "movementPoints", PropertyModifierOperation.MULTIPLY, 0);
                    break;
                case "undeployed":
                    addAuraPropertyMod(a, "attackpower", PropertyModifierOperation.MULTIPLY, 0);
                    break;
                case "dived":
                    // dived uses a factor of 0.7 for movement points and vision, and 0 for the
                    // submarine flak weapon value.
                    addAuraPropertyMod(a, "movementPoints", PropertyModifierOperation.MULTIPLY, 0.7f);
                    addAuraPropertyMod(a, "vision", PropertyModifierOperation.MULTIPLY, 0.7f);
                    addAuraPropertyMod(a, "weapon_submarine_flak", PropertyModifierOperation.MULTIPLY, 0f);
                    break;
                case "armor25":
                    // The armor and attackpower variants ADD fractions (0.25, 0.33 or 0.5), while
                    // the movement and vision variants below MULTIPLY by factors above 1, such as
                    // 1.33, 1.5 or 1.25.
                    addAuraPropertyMod(a, "armor", PropertyModifierOperation.ADD, 0.25f);
                    break;
                case "armor33":
                    addAuraPropertyMod(a, "armor", PropertyModifierOperation.ADD, 0.33f);
                    break;
                case "armor50":
                    addAuraPropertyMod(a, "armor", PropertyModifierOperation.ADD, 0.5f);
                    break;
                case "attackpower25":
                    addAuraPropertyMod(a, "attackpower", PropertyModifierOperation.ADD, 0.25f);
                    break;
                case "attackpower50":
                   
                        addAuraPropertyMod(a, "attackpower", PropertyModifierOperation.ADD, 0.5f);
                    
                    break;
              
                case "movement33":
                    addAuraPropertyMod(a, "movementPoints", PropertyModifierOperation.MULTIPLY, 1.33f);
                    break;
                case "movement50":
                    addAuraPropertyMod(a, "movementPoints", PropertyModifierOperation.MULTIPLY, 1.5f);
                    break;

                case "vision25":
                    addAuraPropertyMod(a, "vision", PropertyModifierOperation.MULTIPLY, 1.25f);
                    break;
                case "vision33":
                    addAuraPropertyMod(a, "vision", PropertyModifierOperation.MULTIPLY, 1.33f);
                    break;
                case "shootbacks1":
                    // shootbacks1 adds one shootback.
                    addAuraPropertyMod(a, "shootbacks", PropertyModifierOperation.ADD, 1);
                    break;
                case "infiniteShootbacks":
                    Utils.Logger.Log("ADd Aura: Infinite Shootbacks", Utils.LogLevel.Log);
                    // infiniteShootbacks writes a log line and uses SET with -1 for shootbacks.
                    addAuraPropertyMod(a, "shootbacks", PropertyModifierOperation.SET, -1);
                    break;
                case "maxrange1":
                    addAuraPropertyMod(a, "maxRange", PropertyModifierOperation.ADD, 1);
                    break;
                case "range2":
                    // range2 adds 2 to both minRange and maxRange, so a 1–3 range becomes 3–5 and
                    // moves outward rather than widening.
                    addAuraPropertyMod(a, "minRange", PropertyModifierOperation.ADD, 2);
                    addAuraPropertyMod(a, "maxRange", PropertyModifierOperation.ADD, 2);
                    break;
                case "breakthrough":
                    // breakthrough uses a factor of 0 for blockCostPercentage.
                    addAuraPropertyMod(a, "blockCostPercentage", PropertyModifierOperation.MULTIPLY, 0);
                    break;
                case "squash5":
                    // The key here is spelled "moveCostId_9", matching the "moveCostId_" keys
                    // MovementCostModifier looks up.
                    addAuraPropertyMod(a, "moveCostId_9", PropertyModifierOperation.SET, 5);
                    break;
                case "hidden":
                    // hidden has the same 0.7 movement factor as dived but leaves vision
                    // unchanged.
                    addAuraPropertyMod(a, "movementPoints", PropertyModifierOperation.MULTIPLY, 0.7f);
                   
                    break;
                case "selfheal10":
                    // selfheal10 adds 0.1 to selfheal.
                    addAuraPropertyMod(a, "selfheal", PropertyModifierOperation.ADD, 0.1f);
                    break;
                default:
                    // The default branch returns the aura without modifiers, the same result the
                    // shared return gives.
                    return a;
            }
            return a;
        }

        private void addAuraPropertyMod(Aura a, string valueName, PropertyModifierOperation operation, float value) {
            // Modifiers are appended to PropertyMods in call order, so an aura with several
            // entries holds them in the order its case lists them.
            a.PropertyMods.Add(new AuraPropertyMod(valueName, new PropertyMod(operation, value)));
        }
    }
}
