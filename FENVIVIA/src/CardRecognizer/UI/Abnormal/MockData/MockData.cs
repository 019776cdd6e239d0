/*
 * Builds fixed sample answer-sheet data in memory: objective questions with per-option flags,
 * subjective score questions, and elective question groups. Each static method creates new objects
 * on every call and returns them in the order they were added, so a caller can change one result
 * without affecting later calls. Option dictionaries map an option key to a "Y" or "N" flag. The
 * three methods share no state and can be called in any order.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.UI.Abnormal.MockData
{
    public class MockData
    {
        /// <summary>
        /// Produces 26 objective items: questions 3 and 4, nineteen entries all named "5", then
        /// questions 6 through 10. The twenty-one items from objQ3 through objQ5_18 share q_id
        /// "55555". List.Add does not check for repeats, so all of them stay in the returned list,
        /// which therefore holds repeated names and repeated ids.
        /// </summary>
        public static List<ObjQuestionItem> mockObjData()
        {
            List<ObjQuestionItem> list = new List<ObjQuestionItem>();
            new ObjectiveQsModel();
            ObjQuestionItem objQ3 = new ObjQuestionItem();
            objQ3.q_name = "3";
            objQ3.q_id = "55555";
            objQ3.needSelectCount = 1;
            // Dictionary.Add throws ArgumentException on a repeated key, so each option letter can
            // appear only once per question. Here B is the only "Y" among four options, which
            // matches needSelectCount 1.
            objQ3.q_options = new Dictionary<string, string>();
            objQ3.q_options.Add("A", "N");
            objQ3.q_options.Add("B", "Y");
            objQ3.q_options.Add("C", "N");
            objQ3.q_options.Add("D", "N");

            // Same options and count as objQ3; only the name changes to "4", and the id stays
            // "55555".
            ObjQuestionItem objQ4 = new ObjQuestionItem();
            objQ4.q_name = "4";
            objQ4.q_id = "55555";
            objQ4.needSelectCount = 1;
            objQ4.q_options = new Dictionary<string, string>();
            objQ4.q_options.Add("A", "N");
            objQ4.q_options.Add("B", "Y");
            objQ4.q_options.Add("C", "N");
            objQ4.q_options.Add("D", "N");
            // objQ5 is the first of nineteen items named "5" with the same id and the same single
            // "Y" on B.
            ObjQuestionItem objQ5 = new ObjQuestionItem();
            objQ5.q_name = "5";
            objQ5.q_id = "55555";
            objQ5.needSelectCount = 1;
            objQ5.q_options = new Dictionary<string, string>();
            objQ5.q_options.Add("A", "N");
            objQ5.q_options.Add("B", "Y");
            objQ5.q_options.Add("C", "N");
            objQ5.q_options.Add("D", "N");
            // objQ5_1 through objQ5_18 copy objQ5 field for field. Each one gets its own new
            // dictionary, so editing one item's options leaves the other items unchanged.
            ObjQuestionItem objQ5_1 = new ObjQuestionItem();
            objQ5_1.q_name = "5";
            objQ5_1.q_id = "55555";
            objQ5_1.needSelectCount = 1;
            objQ5_1.q_options = new Dictionary<string, string>();
            objQ5_1.q_options.Add("A", "N");
            objQ5_1.q_options.Add("B", "Y");
            objQ5_1.q_options.Add("C", "N");
            objQ5_1.q_options.Add("D", "N");

            ObjQuestionItem objQ5_2 = new ObjQuestionItem();
            objQ5_2.q_name = "5";
            objQ5_2.q_id = "55555";
            objQ5_2.needSelectCount = 1;
            objQ5_2.q_options = new Dictionary<string, string>();
            objQ5_2.q_options.Add("A", "N");
            objQ5_2.q_options.Add("B", "Y");
            objQ5_2.q_options.Add("C", "N");
            objQ5_2.q_options.Add("D", "N");
            // Identical to its neighbours; these repeated entries only make the list longer.
            ObjQuestionItem objQ5_3 = new ObjQuestionItem();
            objQ5_3.q_name = "5";
            objQ5_3.q_id = "55555";
            objQ5_3.needSelectCount = 1;
            objQ5_3.q_options = new Dictionary<string, string>();
            objQ5_3.q_options.Add("A", "N");
            objQ5_3.q_options.Add("B", "Y");
            objQ5_3.q_options.Add("C", "N");
            objQ5_3.q_options.Add("D", "N");

            ObjQuestionItem objQ5_4 = new ObjQuestionItem();
            objQ5_4.q_name = "5";
            objQ5_4.q_id = "55555";
            objQ5_4.needSelectCount = 1;
            objQ5_4.q_options = new Dictionary<string, string>();
            objQ5_4.q_options.Add("A", "N");
            objQ5_4.q_options.Add("B", "Y");
            objQ5_4.q_options.Add("C", "N");
            objQ5_4.q_options.Add("D", "N");
            ObjQuestionItem objQ5_5 = new ObjQuestionItem();
            objQ5_5.q_name = "5";
            objQ5_5.q_id = "55555";
            objQ5_5.needSelectCount = 1;
            objQ5_5.q_options = new Dictionary<string, string>();
            objQ5_5.q_options.Add("A", "N");
            objQ5_5.q_options.Add("B", "Y");
            objQ5_5.q_options.Add("C", "N");
            objQ5_5.q_options.Add("D", "N");

            ObjQuestionItem objQ5_6 = new ObjQuestionItem();
            objQ5_6.q_name = "5";
            objQ5_6.q_id = "55555";
            objQ5_6.needSelectCount = 1;
            objQ5_6.q_options = new Dictionary<string, string>();
            objQ5_6.q_options.Add("A", "N");
            objQ5_6.q_options.Add("B", "Y");
            objQ5_6.q_options.Add("C", "N");
            objQ5_6.q_options.Add("D", "N");
            ObjQuestionItem objQ5_7 = new ObjQuestionItem();
            objQ5_7.q_name = "5";
            objQ5_7.q_id = "55555";
            objQ5_7.needSelectCount = 1;
            objQ5_7.q_options = new Dictionary<string, string>();
            objQ5_7.q_options.Add("A", "N");
            objQ5_7.q_options.Add("B", "Y");
            objQ5_7.q_options.Add("C", "N");
            objQ5_7.q_options.Add("D", "N");

            ObjQuestionItem objQ5_8 = new ObjQuestionItem();
            objQ5_8.q_name = "5";
            objQ5_8.q_id = "55555";
            objQ5_8.needSelectCount = 1;
            objQ5_8.q_options = new Dictionary<string, string>();
            objQ5_8.q_options.Add("A", "N");
            objQ5_8.q_options.Add("B", "Y");
            objQ5_8.q_options.Add("C", "N");
            objQ5_8.q_options.Add("D", "N");
            ObjQuestionItem objQ5_9 = new ObjQuestionItem();
            objQ5_9.q_name = "5";
            objQ5_9.q_id = "55555";
            objQ5_9.needSelectCount = 1;
            objQ5_9.q_options = new Dictionary<string, string>();
            objQ5_9.q_options.Add("A", "N");
            objQ5_9.q_options.Add("B", "Y");
            objQ5_9.q_options.Add("C", "N");
            objQ5_9.q_options.Add("D", "N");

            // Still the same name, id and options as objQ5; the run continues through objQ5_18.
            ObjQuestionItem objQ5_10 = new ObjQuestionItem();
            objQ5_10.q_name = "5";
            objQ5_10.q_id = "55555";
            objQ5_10.needSelectCount = 1;
            objQ5_10.q_options = new Dictionary<string, string>();
            objQ5_10.q_options.Add("A", "N");
            objQ5_10.q_options.Add("B", "Y");
            objQ5_10.q_options.Add("C", "N");
            objQ5_10.q_options.Add("D", "N");
            ObjQuestionItem objQ5_11 = new ObjQuestionItem();
            objQ5_11.q_name = "5";
            objQ5_11.q_id = "55555";
            objQ5_11.needSelectCount = 1;
            objQ5_11.q_options = new Dictionary<string, string>();
            objQ5_11.q_options.Add("A", "N");
            objQ5_11.q_options.Add("B", "Y");
            objQ5_11.q_options.Add("C", "N");
            objQ5_11.q_options.Add("D", "N");
            ObjQuestionItem objQ5_12 = new ObjQuestionItem();
            objQ5_12.q_name = "5";
            objQ5_12.q_id = "55555";
            objQ5_12.needSelectCount = 1;
            objQ5_12.q_options = new Dictionary<string, string>();
            objQ5_12.q_options.Add("A", "N");
            objQ5_12.q_options.Add("B", "Y");
            objQ5_12.q_options.Add("C", "N");
            objQ5_12.q_options.Add("D", "N");
            ObjQuestionItem objQ5_13 = new ObjQuestionItem();
            objQ5_13.q_name = "5";
            objQ5_13.q_id = "55555";
            objQ5_13.needSelectCount = 1;
            objQ5_13.q_options = new Dictionary<string, string>();
            objQ5_13.q_options.Add("A", "N");
            objQ5_13.q_options.Add("B", "Y");
            objQ5_13.q_options.Add("C", "N");
            objQ5_13.q_options.Add("D", "N");
            ObjQuestionItem objQ5_14 = new ObjQuestionItem();
            objQ5_14.q_name = "5";
            objQ5_14.q_id = "55555";
            objQ5_14.needSelectCount = 1;
            objQ5_14.q_options = new Dictionary<string, string>();
            objQ5_14.q_options.Add("A", "N");
            objQ5_14.q_options.Add("B", "Y");
            objQ5_14.q_options.Add("C", "N");
            objQ5_14.q_options.Add("D", "N");
            ObjQuestionItem objQ5_15 = new ObjQuestionItem();
            objQ5_15.q_name = "5";
            objQ5_15.q_id = "55555";
            objQ5_15.needSelectCount = 1;
            objQ5_15.q_options = new Dictionary<string, string>();
            objQ5_15.q_options.Add("A", "N");
            objQ5_15.q_options.Add("B", "Y");
            objQ5_15.q_options.Add("C", "N");
            objQ5_15.q_options.Add("D", "N");
            ObjQuestionItem objQ5_16 = new ObjQuestionItem();
            objQ5_16.q_name = "5";
            objQ5_16.q_id = "55555";
            objQ5_16.needSelectCount = 1;
            objQ5_16.q_options = new Dictionary<string, string>();
            objQ5_16.q_options.Add("A", "N");
            objQ5_16.q_options.Add("B", "Y");
            objQ5_16.q_options.Add("C", "N");
            objQ5_16.q_options.Add("D", "N");
            ObjQuestionItem objQ5_17 = new ObjQuestionItem();
            objQ5_17.q_name = "5";
            objQ5_17.q_id = "55555";
            objQ5_17.needSelectCount = 1;
            objQ5_17.q_options = new Dictionary<string, string>();
            objQ5_17.q_options.Add("A", "N");
            objQ5_17.q_options.Add("B", "Y");
            objQ5_17.q_options.Add("C", "N");
            objQ5_17.q_options.Add("D", "N");
            ObjQuestionItem objQ5_18 = new ObjQuestionItem();
            objQ5_18.q_name = "5";
            objQ5_18.q_id = "55555";
            objQ5_18.needSelectCount = 1;
            objQ5_18.q_options = new Dictionary<string, string>();
            objQ5_18.q_options.Add("A", "N");
            objQ5_18.q_options.Add("B", "Y");
            objQ5_18.q_options.Add("C", "N");
            objQ5_18.q_options.Add("D", "N");
            // The id changes to "66666" here, which ends the run of shared ids. A is the single
            // "Y" and needSelectCount is 1.
            ObjQuestionItem objQ6 = new ObjQuestionItem();
            objQ6.q_name = "6";
            objQ6.q_id = "66666";
            objQ6.needSelectCount = 1;
            objQ6.q_options = new Dictionary<string, string>();
            objQ6.q_options.Add("A", "Y");
            objQ6.q_options.Add("B", "N");
            objQ6.q_options.Add("C", "N");
            objQ6.q_options.Add("D", "N");

            // A and B are both "Y" while needSelectCount is 1, so two options carry the flag
            // against one required choice.
            ObjQuestionItem objQ7 = new ObjQuestionItem();
            objQ7.q_name = "7";
            objQ7.q_id = "777777";
            objQ7.needSelectCount = 1;
            objQ7.q_options = new Dictionary<string, string>();
            objQ7.q_options.Add("A", "Y");
            objQ7.q_options.Add("B", "Y");
            objQ7.q_options.Add("C", "N");
            objQ7.q_options.Add("D", "N");

            // Only D carries "Y", so the flagged option is the last of four rather than the first
            // or second used above.
            ObjQuestionItem objQ8 = new ObjQuestionItem();
            objQ8.q_name = "8";
            objQ8.q_id = "888888";
            objQ8.needSelectCount = 1;
            objQ8.q_options = new Dictionary<string, string>();
            objQ8.q_options.Add("A", "N");
            objQ8.q_options.Add("B", "N");
            objQ8.q_options.Add("C", "N");
            objQ8.q_options.Add("D", "Y");

            // Ten options from A to J with needSelectCount 3. A, B, C, E and J are "Y", so five
            // options are flagged against three required.
            ObjQuestionItem objQ9 = new ObjQuestionItem();
            objQ9.q_name = "9";
            objQ9.q_id = "9999999";
            objQ9.needSelectCount = 3;
            objQ9.q_options = new Dictionary<string, string>();
            objQ9.q_options.Add("A", "Y");
            objQ9.q_options.Add("B", "Y");
            objQ9.q_options.Add("C", "Y");
            objQ9.q_options.Add("D", "N");
            objQ9.q_options.Add("E", "Y");
            objQ9.q_options.Add("F", "N");
            objQ9.q_options.Add("G", "N");
            objQ9.q_options.Add("H", "N");
            objQ9.q_options.Add("I", "N");
            objQ9.q_options.Add("J", "Y");

            // Six options from A to F with needSelectCount 2, but only C is "Y", so one option is
            // flagged against two required.
            ObjQuestionItem objQ10 = new ObjQuestionItem();
            objQ10.q_name = "10";
            objQ10.q_id = "10101010";
            objQ10.needSelectCount = 2;
            objQ10.q_options = new Dictionary<string, string>();
            objQ10.q_options.Add("A", "N");
            objQ10.q_options.Add("B", "N");
            objQ10.q_options.Add("C", "Y");
            objQ10.q_options.Add("D", "N");
            objQ10.q_options.Add("E", "N");
            objQ10.q_options.Add("F", "N");


            // The add order fixes the list order: 3, 4, the nineteen items named "5", then 6 to
            // 10. Index 0 is objQ3, index 20 is objQ5_18 and index 25 is objQ10.
            list.Add(objQ3);
            list.Add(objQ4);
            list.Add(objQ5);
            list.Add(objQ5_1);
            list.Add(objQ5_2);
            list.Add(objQ5_3);
            list.Add(objQ5_4);
            list.Add(objQ5_5);
            list.Add(objQ5_6);
            list.Add(objQ5_7);
            list.Add(objQ5_8);
            list.Add(objQ5_9);
            list.Add(objQ5_10);
            list.Add(objQ5_11);
            list.Add(objQ5_12);
            list.Add(objQ5_13);
            list.Add(objQ5_14);
            list.Add(objQ5_15);
            list.Add(objQ5_16);
            list.Add(objQ5_17);
            list.Add(objQ5_18);
            list.Add(objQ6);
            list.Add(objQ7);
            list.Add(objQ8);
            list.Add(objQ9);
            list.Add(objQ10);
            return list;


        }

        /// <summary>
        /// Returns two subjective items whose option keys are the score values from "0" up to
        /// qsScore, one key per whole point. A question worth n points therefore carries n + 1
        /// keys.
        /// </summary>
        public static List<SubjectiveQuestionItem> MockSubjectiveList()
        {
            List<SubjectiveQuestionItem> list = new List<SubjectiveQuestionItem>();

            SubjectiveQuestionItem sub16 = new SubjectiveQuestionItem();
            sub16.q_name = "16";
            sub16.q_id = "11111111";
            sub16.qsScore =10;
            // With qsScore 10 the keys run from "0" to "10", which gives 11 entries. All are "N",
            // so no score value is flagged.
            sub16.q_options = new Dictionary<string, string>();
            sub16.q_options.Add("0", "N");
            sub16.q_options.Add("1", "N");
            sub16.q_options.Add("2", "N");
            sub16.q_options.Add("3", "N");
            sub16.q_options.Add("4", "N");
            sub16.q_options.Add("5", "N");
            sub16.q_options.Add("6", "N");
            sub16.q_options.Add("7", "N");
            sub16.q_options.Add("8", "N");
            sub16.q_options.Add("9", "N");
            sub16.q_options.Add("10", "N");


            SubjectiveQuestionItem sub17 = new SubjectiveQuestionItem();
            sub17.q_name = "17";
            sub17.q_id = "111111112";
            sub17.qsScore =5;
            // qsScore 5 gives keys "0" to "5", six entries, again all "N".
            sub17.q_options = new Dictionary<string, string>();
            sub17.q_options.Add("0", "N");
            sub17.q_options.Add("1", "N");
            sub17.q_options.Add("2", "N");
            sub17.q_options.Add("3", "N");
            sub17.q_options.Add("4", "N");
            sub17.q_options.Add("5", "N");

            // sub16 is added before sub17, so index 0 is the 10-point question and index 1 is the
            // 5-point one.
            list.Add(sub16);
            list.Add(sub17);


            return list;
        }

        /// <summary>
        /// Builds two elective groups. Each one lists its member questions and how many of them
        /// must be chosen: group1 needs 1 of 2 and group2 needs 2 of 3.
        /// </summary>
        public static List<QuestionGroupItem> mockEleData()
        {
            List<QuestionGroupItem> list = new List<QuestionGroupItem>();
            QuestionGroupItem group1 = new QuestionGroupItem();
            group1.group_id = "11111111";
            // The title text after the colon names the same questions that question_list holds
            // below.
            group1.title = "题组1: 7,8";
            group1.needSelectCount = 1;
            group1.question_list = new List<ElectiveItem>();
            // Each elective item sets question_id equal to questionName, so either field gives the
            // same question number.
            ElectiveItem eq1 = new ElectiveItem();
            eq1.questionName = "7";
            eq1.question_id = "7";
            ElectiveItem eq2 = new ElectiveItem();
            eq2.questionName = "8";
            eq2.question_id = "8";
            group1.question_list.Add(eq1);
            group1.question_list.Add(eq2);

            QuestionGroupItem group2 = new QuestionGroupItem();
            group2.group_id = "22222222";
            group2.title = "题组2: 9,10,11";
            // needSelectCount 2 against three members leaves one question in this group unchosen.
            group2.needSelectCount = 2;
            group2.question_list = new List<ElectiveItem>();
            ElectiveItem eq3 = new ElectiveItem();
            eq3.questionName = "9";
            eq3.question_id = "9";
            ElectiveItem eq4 = new ElectiveItem();
            eq4.questionName = "10";
            eq4.question_id = "10";
            ElectiveItem eq5 = new ElectiveItem();
            eq5.questionName = "11";
            eq5.question_id = "11";
            group2.question_list.Add(eq3);
            group2.question_list.Add(eq4);
            group2.question_list.Add(eq5);

            // group1 comes before group2, so the group with fewer members is at index 0.
            list.Add(group1);
            list.Add(group2);
            return list;


        }
    }
}
