/*
 * Parses mission rows: the type name as eType, a level count, the localized title and description
 * by index, and one goal and reward pair per level.
 */
using UnityEngine;

public class MissionData : BaseDataContainer<MissionData.Data> {
    public enum eType {
        Gem,
        Rolls,
    }

    private const string FORMAT_TITLE   = "quest_name_{0:00}";
    private const string FORMAT_DESC    = "quest_desc_{0:00}";

    public class Data : BaseData {
        private const int INDEX_TYPE            = 3;
        private const int INDEX_LEVEL           = 4;
        private const int INDEX_GOAL_START   = 5;
        private const int INDEX_REWARD_START = 6;

        public eType type;
        public int level;

        public string title;
        public string desc;
        public int[] goals;
        public int[] rewards;

        public override void Init(string docName, int seq) {
            base.Init(docName, seq);
            seq++;

            string typeName = GoogleDocAPI.GetValue<string>(docName, seq, INDEX_TYPE);
            // Enum.Parse needs the cell to match an eType name exactly. Otherwise it throws, and
            // the row fails to load.
            type = (eType)System.Enum.Parse(typeof(eType), typeName);
            level = GoogleDocAPI.GetValue<int>(docName, seq, INDEX_LEVEL);
            title = GoogleDocsLocalization.Instance.Get( string.Format(FORMAT_TITLE, index) );
            desc = GoogleDocsLocalization.Instance.Get( string.Format(FORMAT_DESC, index) );

            // A level of 0 gives empty arrays and no goal reads.
            goals = new int[level];
            rewards = new int[level];

            for (int i = 0; i < level; ++i) {
                // Goals and rewards alternate, with goal i at column 5 + 2i and reward i at column
                // 6 + 2i, so level 3 reads columns 5 to 10.
                goals[i] = GoogleDocAPI.GetValue<int>(docName, seq, INDEX_GOAL_START + i * 2);
                rewards[i] = GoogleDocAPI.GetValue<int>(docName, seq, INDEX_REWARD_START + i * 2);
            }
        }
    }
}
