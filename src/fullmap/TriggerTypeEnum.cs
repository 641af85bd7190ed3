/*
 * Classifies a numeric trigger value into one of four fixed kinds by inclusive value range; each
 * kind is a shared static instance whose label is its display text.
 */
namespace Ralrator.fullmap
{
    public class TriggerTypeEnum
    {
        string label;
        public int lowerBoundValue;
        public int upperBoundValue;

        public static TriggerTypeEnum EVENT_EXECUTOR = new TriggerTypeEnum("Event Executor", 0x0, 0x7ff);
        public static TriggerTypeEnum DOOR = new TriggerTypeEnum("Door", 0x800, 0xbff);
        public static TriggerTypeEnum UNKNOWN = new TriggerTypeEnum("Unknown", 0xc00, 0xfff);
        /// <summary>
        /// The only kind whose range holds a single value, exactly 0x1000.
        /// </summary>
        public static TriggerTypeEnum SOMEDIT_RETURN_DOOR = new TriggerTypeEnum("Return", 0x1000, 0x1000);

        /// <summary>
        /// Lists every kind in the order getByValue tests them.
        /// </summary>
        public static TriggerTypeEnum[] values = { EVENT_EXECUTOR, DOOR, UNKNOWN, SOMEDIT_RETURN_DOOR };

        private TriggerTypeEnum(string label, int lowerBoundValue, int upperBoundValue)
        {
            this.label = label;
            this.lowerBoundValue = lowerBoundValue;
            this.upperBoundValue = upperBoundValue;
        }

        /// <summary>
        /// Returns the first kind whose inclusive bounds contain the value, e.g. 0x900 lies in
        /// 0x800–0xbff and gives DOOR. Values below 0 or above 0x1000 match no range and also yield
        /// UNKNOWN.
        /// </summary>
        public static TriggerTypeEnum getByValue(int romValue)
        {
            foreach (TriggerTypeEnum typeEnum in values)
            {
                if (romValue >= typeEnum.lowerBoundValue && romValue <= typeEnum.upperBoundValue)
                {
                    return typeEnum;
                }
            }
            return UNKNOWN;
        }
        public override string ToString()
        {
            return label;
        }


    }
}
