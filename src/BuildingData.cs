/*
 * Loads one building definition per sheet row and derives its stats for the player's current
 * level. Init reads the base values, icon, floor count and one sprite name per floor from the row
 * after seq. It takes the name from localization by index and the level from the saved
 * BuildingLevel at seq. The stat methods scale each base value by its rate constant raised to the
 * level.
 */
using UnityEngine;

public class BuildingData : BaseDataContainer<BuildingData.Data> {
    
    public const float UPGRADE_PRICE_RATE = 1.06f;
    public const float UPGRADE_INCOME_RATE = 1.05f;
    public const float UPGRADE_CAPACITY_RATE = 1.055f;

    public class Data : BaseData {
        private const string FORMAT_NAME = "building_{0:00}";
        
        private const int INDEX_BASE_PRICE      = 2;
        private const int INDEX_BASE_INCOME     = 3;
        private const int INDEX_BASE_CAPACITY   = 4;
        private const int INDEX_BASE_UPGRADE    = 5;
        private const int INDEX_ICON            = 6;
        private const int INDEX_FLOOR           = 7;
        private const int INDEX_SPRITE_START    = 8;

        public long price;
        public long income;
        public long capacity;
        public long upgrade;
        public string icon;
        public int floor;
        public string[] spriteName;

        public string name;
        public int level;

        public override void Init(string docName, int seq) {
            base.Init(docName, seq);
            // After this increment sheet reads use seq + 1, while BuildingLevel below uses seq -
            // 1, the original position.
            seq++;
            
            // Numeric columns are read as float and truncated to long, so 12.9 becomes 12.
            price       = (long)GoogleDocAPI.GetValue<float>(docName, seq, INDEX_BASE_PRICE);
            income      = (long)GoogleDocAPI.GetValue<float>(docName, seq, INDEX_BASE_INCOME);
            capacity    = (long)GoogleDocAPI.GetValue<float>(docName, seq, INDEX_BASE_CAPACITY);
            upgrade     = (long)GoogleDocAPI.GetValue<float>(docName, seq, INDEX_BASE_UPGRADE);
            icon        = GoogleDocAPI.GetValue<string>(docName, seq, INDEX_ICON);
            floor       = GoogleDocAPI.GetValue<int>(docName, seq, INDEX_FLOOR);
            
            // One sprite column per floor follows from column 8, so floor 3 reads columns 8 to 10.
            spriteName = new string[floor];
            for (int i = 0; i < floor; ++i)
                spriteName[i] = GoogleDocAPI.GetValue<string>(docName, seq, INDEX_SPRITE_START + i);

            name = GoogleDocsLocalization.Instance.Get( string.Format(FORMAT_NAME, index) );
            level = UserData.Current.BuildingLevel[seq - 1];
        }

        public long Income() {
            return (long)(income * Mathf.Pow(UPGRADE_INCOME_RATE, level));
        }

        public long Capacity() {
            // Capacity also grows with level + 1. For example, base 100 at level 2 gives 100 ×
            // 1.055² = 111.3, truncated to 111, times 3 = 333.
            return (long)(capacity * Mathf.Pow(UPGRADE_CAPACITY_RATE, level)) * (level + 1);
        }

        public long NextIncome() {
            return (long)(income * Mathf.Pow(UPGRADE_INCOME_RATE, level + 1));
        }

        public long NextCapacity() {
            return (long)(capacity * Mathf.Pow(UPGRADE_CAPACITY_RATE, level + 1)) * (level + 2);
        }

        public long Upgrade() {
            return (long)(upgrade * Mathf.Pow(UPGRADE_PRICE_RATE, level));
        }

        public bool IsFull(long time) {
            // True only when the player has built every floor and the income over time exceeds
            // capacity. For example, income 100 over time 100 gives 100 × 0.017 × 100 = 170, which
            // is full if capacity is 150.
            return floor == UserData.Current.BuildingFloor[index] && Income() * 0.017f * time > Capacity();
        }
    }
}
