/*
 * Carries one report option value row: the company, report and option it belongs to, its sequence
 * position, two type codes, the value and its default as text, a caption and remarks. The keys are
 * non-nullable shorts, so an unset one reads 0, while the strings start null.
 */
namespace Domain.Entities
{
    public class RepOptValuesEntity
    {
        public short CompanyId
        {
            get;
            set;
        }
        
        public short ReportId
        {
            get;
            set;
        }
        
        public short OptionId
        {
            get;
            set;
        }
        
        public short OptionType
        {
            get;
            set;
        }
        
        public short SequenceNo
        {
            get;
            set;
        }
        
        /// <summary>
        /// OptionValue is stored as text whatever ValueType holds; this class does no conversion
        /// between them.
        /// </summary>
        public string OptionValue
        {
            get;
            set;
        }
        
        public short ValueType
        {
            get;
            set;
        }
        
        public string Caption
        {
            get;
            set;
        }
        
        public string DefaultValue
        {
            get;
            set;
        }
        
        public string Remarks
        {
            get;
            set;
        }
    }
}
