using System.Collections.Generic;

namespace DalriRen.Common.Models
{
    public class SubjectResponseRoot
    {
        public bool? Status { get; set; }
        public SubjectData Data { get; set; }
    }

    public class SubjectData
    {
        public List<Subject> Subjects { get; set; }
    }
}
