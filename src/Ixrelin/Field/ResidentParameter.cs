/*
 * Looks up a tuning value by id across three data sheets, returning the given default when no
 * sheet has it. The sheets are checked in the order RecordSheetThree, ElementSheet2,
 * SecondarySheet. Each hit overwrites the earlier one, so the later sheet wins when an id appears
 * in more than one.
 */
using Ixrelin.DataSheet;

namespace Ixrelin.Field{
    public class ResidentParameter
    {

        /// <summary>
        /// Example: an id present in RecordSheetThree and SecondarySheet returns SecondarySheet's
        /// GetNumber02 value, and an id present in none returns def.
        /// </summary>
        public static int GetInteger(string id, int def)
        {
            int ret = def;
            RecordSheetThree.RecordThree recordThree = RecordSheetThree.Find(id);
            if (recordThree != null)
            {
                ret = recordThree.GetNumericValue();
            }
            ElementSheet2.ElementRecord elementRecord = ElementSheet2.Find(id);
            if (elementRecord != null)
            {
                ret = elementRecord.GetAmount();
            }
            SecondarySheet.SecondaryRecord secondaryRecord = SecondarySheet.Find(id);
            if (secondaryRecord != null)
            {
                ret = secondaryRecord.GetNumber02();
            }
            return ret;
        }
        /// <summary>
        /// Float variant with the same precedence, where each sheet's float accessor overrides the
        /// value found before it.
        /// </summary>
        public static float GetFloat(string id, float def)
        {
            float ret = def;
            RecordSheetThree.RecordThree recordThree = RecordSheetThree.Find(id);
            if (recordThree != null)
            {
                ret = recordThree.GetFloatValue();
            }
            ElementSheet2.ElementRecord elementRecord = ElementSheet2.Find(id);
            if (elementRecord != null)
            {
                ret = elementRecord.GetRatio();
            }
            SecondarySheet.SecondaryRecord secondaryRecord = SecondarySheet.Find(id);
            if (secondaryRecord != null)
            {
                ret = secondaryRecord.GetFloatValue03();
            }
            return ret;
        }
        /// <summary>
        /// Same precedence for text: a found record's text replaces def even when that text is null
        /// or empty.
        /// </summary>
        public static string GetString(string id, string def)
        {
            string ret = def;
            RecordSheetThree.RecordThree recordThree = RecordSheetThree.Find(id);
            if (recordThree != null)
            {
                ret = recordThree.GetTextValue();
            }
            ElementSheet2.ElementRecord elementRecord = ElementSheet2.Find(id);
            if (elementRecord != null)
            {
                ret = elementRecord.GetDescription();
            }
            SecondarySheet.SecondaryRecord secondaryRecord = SecondarySheet.Find(id);
            if (secondaryRecord != null)
            {
                ret = secondaryRecord.GetText04();
            }
            return ret;
        }
    }
}
