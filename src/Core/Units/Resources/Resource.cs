using System;

namespace GalsaNia.BW.Game.Core.Units.Resources
{
    /// <summary>
    /// One unit resource
    /// </summary>
    public class Resource
    {
        /// <summary>
        /// One unit resource
        /// </summary>
        public Resource(String type, Int32 value, Int32 cap, Int32 change, Boolean notify)
        {
            this.Type = type;
            // Stored as given; only Set and Add clamp.
            this.Amount = value;
            this.Cap = cap;
            this.Change = change;
            this.NotifyOutOfAmmo = notify;
        }

        /// <summary>
        /// Resource type
        /// </summary>
        public String Type { get; private set; }
        /// <summary>
        /// Current amount of resource units (like current energy level)
        /// </summary>
        public Int32 Amount { get; private set; }
        /// <summary>
        /// Maximum possible amount (like maximum possible energy)
        /// </summary>
        public Int32 Cap { get; internal set; }
        /// <summary>
        /// Amount of resource generated per second (like energy generation speed)
        /// </summary>
        public Int32 Change { get; set; }
        /// <summary>
        /// Triggering notification when resource amount equals 0
        /// </summary>
        public Boolean NotifyOutOfAmmo { get; private set; }

        /// <summary>
        /// Sets resource amount to specified value and checks it against caps
        /// </summary>
        /// <returns>Actual change in amount</returns>
        public Int32 Set(Int32 newAmount)
        {
            if (newAmount < 0)
                newAmount = 0;

            // Checked after the zero floor, so a negative Cap wins.
            if (newAmount > Cap)
                newAmount = Cap;

            // Computed before assigning, so it is relative to the previous Amount.
            var result = newAmount - Amount;
            Amount = newAmount;
            return result;
        }

        /// <summary>
        /// Adds or subtract specified value to the current amount and checks it against caps
        /// </summary>
        /// <returns>Actual change in amount</returns>
        public Int32 Add(Int32 deltaAmount)
        {
            // Clamping happens in Set, so the return is the applied change. With Amount 80 and Cap
            // 100, Add(50) stores 100 and returns 20. The sum is unchecked by default, so a delta
            // past Int32 limits wraps before clamping.
            return Set(Amount + deltaAmount);
        }
    }
}
