/*
 * Parses shop rows keyed by eType. Init reads count, price and bonus, then chooses a description
 * and sprite from the type and index, and for one Top entry it replaces the sheet price with one
 * computed from the player's battle rate.
 */
using UnityEngine;

public class ShopData : BaseDataContainer<ShopData.eType, ShopData.Data> {
    public enum eType {
        Rolls,
        Gems,
        Top,
        None,
    }

    public class Data : BaseData<eType> {
        private const int INDEX_COUNT = 3;
        private const int INDEX_PRICE = 4;
        private const int INDEX_BONUS = 5;

        public int count;
        public int price;
        public int bonus;

        public string desc;
        public Sprite image;

        public override void Init(string docName, int seq) {
            base.Init(docName, seq);
            seq++;

            count = GoogleDocAPI.GetValue<int>(docName, seq, INDEX_COUNT);
            price = GoogleDocAPI.GetValue<int>(docName, seq, INDEX_PRICE);
            bonus = GoogleDocAPI.GetValue<int>(docName, seq, INDEX_BONUS);

            // eType.None has no case, so its desc and image stay null.
            switch (type) {
                case eType.Rolls:
                    desc = GoogleDocsLocalization.Instance.Format("shop_item_rolls_desc", count);
                    image = SpriteManager.Instance.ShopRolls[index];
                    
                    break;
                case eType.Gems:
                    if (bonus > 0) {
                        // The arguments are total, base and bonus, so count 120 with bonus 20
                        // passes 120, 100 and 20.
                        desc = GoogleDocsLocalization.Instance.Format("shop_item_gems_bonus", count, count - bonus, bonus);
                    } else {
                        desc = GoogleDocsLocalization.Instance.Format("shop_item_gems_desc", count);
                    }
                    
                    image = SpriteManager.Instance.ShopGems[index];

                    break;
                case eType.Top:
                    // Among Top items, index 0 is the free charger, index 3 is the battle upgrade,
                    // and any other index shows its count as dollar text.
                    if (index == 0) {
                        desc = GoogleDocsLocalization.Instance.Get("shop_item_free_charger");
                    } else {
                        if (index == 3) {
                            if (UserData.Current.PVPRate < 0.9f) {
                                desc = GoogleDocsLocalization.Instance.Format("shop_item_battle_upgrade", UserData.Current.PVPRate, UserData.Current.PVPRate + 0.05f);
                            } else {
                                desc = GoogleDocsLocalization.Instance.Format("shop_item_battle_upgrade_max", UserData.Current.PVPRate);
                            }
                            // The price doubles with each 0.05 of rate above 0.5. For example,
                            // rate 0.6 gives 10 × 2² = 40, and rate 0.5 gives 10. It uses the rate
                            // at load time.
                            price = 10 * (int)Mathf.Pow(2, (UserData.Current.PVPRate - 0.5f) / 0.05f);
                        } else {
                            desc = string.Format("${0:N0}", count);
                        }
                    }
                    
                    image = SpriteManager.Instance.ShopTop[index];

                    break;
            }
        }
    }
}
