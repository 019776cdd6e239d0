/*
 * Student record: numeric ids for student, organization, enrolled grade and class, plus number and
 * display names.
 */
using System;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class StudentInfo
    {
        public int studentId { get; set; }
        public int orgId { get; set; }
        public int enrolledYearGradeId { get; set; }
        public int classId { get; set; }
        public String studentNumber { get; set; }
        public String name { get; set; }
        public String gradeName { get; set; }
        public String className { get; set; }
        public String orgName { get; set; }
    }
}
