/*
 * Groups recognition records that failed by abnormal type and lets the UI step through them.
 * AbnormalChain holds one AbnormalChainItem per type in a fixed order, and each item keeps its
 * records plus a cursor. UpdateItems refills all items from a flat list. SetCurrentRecord picks a
 * type and moves or resets that item's cursor, skipping empty types in chain order, and
 * GetCurrentRecord returns the record under the cursor. Both levels wrap around at the end.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace FENVIVIA.CardRecognizer.UI
{
    public class AbnormalChainItem
    {
        public AbnormalType abnormalType { get; set; }
        public List<RecognizeRecord> abnormalRecords { get; set; }

        /// <summary>
        /// Cursor into abnormalRecords. Clearing the list does not reset it, so SelectFirst or
        /// ChangeNext should run before GetCurrentRecord after a refill.
        /// </summary>
        private int currentIndex { get; set; }

        public AbnormalChainItem(AbnormalType abnormalType)
        {
            this.abnormalType = abnormalType;
            this.abnormalRecords = new List<RecognizeRecord>();
        }

        public void InitItemRecords()
        {
            this.abnormalRecords.Clear();
        }

        public RecognizeRecord GetCurrentRecord()
        {
            // Throws ArgumentOutOfRangeException when the list is empty or the cursor is past its
            // end.
            return this.abnormalRecords[currentIndex];
        }

        public void ChangeNext()
        {
            // Wraps to 0 after the last record, so with 3 records the cursor goes 0→1→2→0. On an
            // empty list Count-1 is -1, so the cursor keeps climbing.
            currentIndex = (currentIndex == (this.abnormalRecords.Count - 1)) ? 0 : (currentIndex + 1);
        }

        public void SelectFirst()
        {
            currentIndex = 0;
        }
    }

    public class AbnormalChain
    {
        public AbnormalType currentType { get; set; }

        /// <summary>
        /// Entries are keyed by AbnormalType and kept in insertion order, and the int indexer in
        /// GetItemByType and GetItemByIndex addresses that order by position.
        /// </summary>
        public OrderedDictionary items { get; set; }

        public int abnormalCount { get; set; }

        public AbnormalChain()
        {
            this.currentType = AbnormalType.PageNoUnrecognized;

            this.abnormalCount = 0;

            this.items = new OrderedDictionary();

            items.Add(AbnormalType.PageNoUnrecognized, new AbnormalChainItem(AbnormalType.PageNoUnrecognized));

            items.Add(AbnormalType.AffineUnrecognized, new AbnormalChainItem(AbnormalType.AffineUnrecognized));

            items.Add(AbnormalType.ExamSubjectUnrecognized, new AbnormalChainItem(AbnormalType.ExamSubjectUnrecognized));

            items.Add(AbnormalType.ExamNoUnrecognized, new AbnormalChainItem(AbnormalType.ExamNoUnrecognized));

            items.Add(AbnormalType.AbsentUnrecognized, new AbnormalChainItem(AbnormalType.AbsentUnrecognized));

            items.Add(AbnormalType.ABPaperUnrecognized, new AbnormalChainItem(AbnormalType.ABPaperUnrecognized));

            items.Add(AbnormalType.ObjectiveQuestionUnrecognized, new AbnormalChainItem(AbnormalType.ObjectiveQuestionUnrecognized));

            items.Add(AbnormalType.ElectiveQuestionUnrecognized, new AbnormalChainItem(AbnormalType.ElectiveQuestionUnrecognized));

            items.Add(AbnormalType.SubjectiveScoreUnrecognized, new AbnormalChainItem(AbnormalType.SubjectiveScoreUnrecognized));
        }

        public AbnormalChainItem GetItemByType(AbnormalType type)
        {
            // Casting to int selects the entry by position, not by key. It returns the matching
            // item only where each AbnormalType's numeric value equals its insertion position in
            // the constructor.
            return (AbnormalChainItem)this.items[(int)type];
        }

        public AbnormalChainItem GetItemByIndex(int index)
        {
            return (AbnormalChainItem)this.items[index];
        }

        public int GetCurrentIndex()
        {
            return (int)this.currentType;
        }

        public AbnormalType GetNextType()
        {
            int currentIndex = this.GetCurrentIndex();

            // Cycles through positions: with the nine items, position 8 wraps to 0, and the result
            // is cast back to AbnormalType.
            currentIndex = ((currentIndex == (this.items.Count - 1)) ? 0 : (++currentIndex));

            return (AbnormalType)currentIndex;
        }

        public void UpdateItems(List<RecognizeRecord> allAbnormalRecords)
        {
            // abnormalCount is the total across all types. Within each item, records keep the
            // order they have in allAbnormalRecords.
            this.abnormalCount = allAbnormalRecords.Count;

            this.InitItemRecords();

            foreach (RecognizeRecord abnormalRecord in allAbnormalRecords)
            {
                AbnormalChainItem targetChainItem = (AbnormalChainItem)this.items[abnormalRecord.abnormalType];

                targetChainItem.abnormalRecords.Add(abnormalRecord);
            }
        }

        /// <summary>
        /// With isNext true, the cursor advances within the given type. Otherwise the type's first
        /// record is chosen, or, if it has none, later types are tried by recursion. If every item
        /// is empty the recursion never ends, so calls with isNext false need abnormalCount above
        /// 0.
        /// </summary>
        public void SetCurrentRecord(AbnormalType type, bool isNext)
        {
            this.currentType = type;

            AbnormalChainItem chainItem = this.GetItemByType(type);

            if (isNext)
            {
                chainItem.ChangeNext();
            }
            else
            {
                if (chainItem.abnormalRecords.Count > 0)
                {
                    chainItem.SelectFirst();
                }
                else
                {
                    this.SetCurrentRecord(this.GetNextType(), isNext);
                }
            }
        }

        public RecognizeRecord GetCurrentRecord()
        {
            AbnormalChainItem chainItem = this.GetItemByType(this.currentType);

            return chainItem.GetCurrentRecord();
        }
        /// <summary>
        /// Empties each item's record list but keeps the items and their cursors.
        /// </summary>
        private void InitItemRecords()
        {
            foreach (object chainItem in this.items.Values)
            {
                ((AbnormalChainItem)chainItem).InitItemRecords();
            }
        }
    }
}
