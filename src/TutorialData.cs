/*
 * Parses tutorial steps: localized main and waiting text keyed by index, then the screen layout
 * and two flags read from the row after seq.
 */
using UnityEngine;

public class TutorialData : BaseDataContainer<TutorialData.Data>
{

    public class Data : BaseData {
        private const string FORMAT_TUTORIAL    = "tutorial_{0:00}";
        private const string FORMAT_TUTORIAL_WAIT = "tutorial_wait_{0:00}";

        private const int INDEX_TEXT            = 2;
        private const int INDEX_TEXT_WAIT       = 3;
        /// <summary>
        /// Positions and sizes each take two adjacent columns and the hand angle takes three. That
        /// puts text at 4–5, hand at 6–7, angle at 8–10, hole at 11–12 and size at 13–14, followed
        /// by the two flags.
        /// </summary>
        private const int INDEX_TEXT_POS        = 4;
        private const int INDEX_HAND_POS        = 6;
		private const int INDEX_HAND_ANGLE      = 8;
        private const int INDEX_HOLE_POS        = 11;
        private const int INDEX_HOLE_SIZE       = 13;
        private const int INDEX_WAIT            = 15;
        private const int INDEX_NO_COVER        = 16;

        public string text;
        public string waitText;
        public Vector2 textPos;
        public Vector2 handPos;
		public Vector3 handAngle;
        public Vector2 holePos;
        public Vector2 holeSize;
        public bool wait;
        public bool noCover;

        public override void Init(string docName, int seq) {
            base.Init(docName, seq);
            seq++;

            text = GoogleDocsLocalization.Instance.Get( string.Format(FORMAT_TUTORIAL, index) );
            waitText = GoogleDocsLocalization.Instance.Get( string.Format(FORMAT_TUTORIAL_WAIT, index) );
            textPos = new Vector2(GoogleDocAPI.GetValue<float>(docName, seq, INDEX_TEXT_POS), GoogleDocAPI.GetValue<float>(docName, seq, INDEX_TEXT_POS + 1));
            handPos = new Vector2(GoogleDocAPI.GetValue<float>(docName, seq, INDEX_HAND_POS), GoogleDocAPI.GetValue<float>(docName, seq, INDEX_HAND_POS + 1));
			handAngle = new Vector3(GoogleDocAPI.GetValue<float>(docName, seq, INDEX_HAND_ANGLE), GoogleDocAPI.GetValue<float>(docName, seq, INDEX_HAND_ANGLE + 1), GoogleDocAPI.GetValue<float>(docName, seq, INDEX_HAND_ANGLE + 2));
            holePos = new Vector2(GoogleDocAPI.GetValue<float>(docName, seq, INDEX_HOLE_POS), GoogleDocAPI.GetValue<float>(docName, seq, INDEX_HOLE_POS + 1));
            holeSize = new Vector2(GoogleDocAPI.GetValue<float>(docName, seq, INDEX_HOLE_SIZE), GoogleDocAPI.GetValue<float>(docName, seq, INDEX_HOLE_SIZE + 1));
			// Only a cell value of exactly 1 sets the flag; any other number leaves it false.
			wait = GoogleDocAPI.GetValue<int>(docName, seq, INDEX_WAIT) == 1;
            noCover = GoogleDocAPI.GetValue<int>(docName, seq, INDEX_NO_COVER) == 1;
        }

    }
}
