/*
 * Wraps a text input that is either one free-text field or a code entry split over up to four
 * boxes named InputBox1 to InputBox4. The constructor finds the boxes and gives them defaults.
 * Setting.Apply then configures either the code boxes or the single field, depending on IsCode.
 * Code boxes are read back by joining their values, and CodeString returns the joined code only
 * when its length matches the box layout.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    public class InputInfo : BaseControlInfo
    {
        public class Setting : BaseSetting
        {
            public UIInput.Validation m_Valication = UIInput.Validation.Alphanumeric;
            public UIInput.KeyboardType m_KeyboardType = UIInput.KeyboardType.NamePhonePad;
            public UIInput.InputType m_InputType;
            public string m_DefaultValue = string.Empty;
            public int m_MaxLine = 1;
            public int m_MaxChar = 256;
            public bool m_Comment = false;
            public string[] m_CodeArray;

            /// <summary>
            /// The constructor arguments override the field initializers above.
            /// </summary>
            public Setting(UIInput.InputType inputType, UIInput.Validation validation, UIInput.KeyboardType keyboardType)
            {
                m_InputType = inputType;
                m_Valication = validation;
                m_KeyboardType = keyboardType;
            }

            public override void Apply(BaseControlInfo ins)
            {
                InputInfo insInput = (InputInfo)ins;

                base.Apply(ins);
                insInput.input.validation = m_Valication;
                insInput.input.keyboardType = m_KeyboardType;
                insInput.input.inputType = m_InputType;
                // The text setter writes both the value and the default text.
                insInput.text = m_DefaultValue;

                // In code mode the line, character and comment settings are ignored. m_CodeArray
                // supplies the starting box values, and null clears them.
                if (insInput.IsCode)
                {
                    insInput.input.GuiComment = false;
                    // For each box that exists, SetCodeString reads code at the same index. A
                    // non-null array therefore needs at least as many entries as there are boxes.
                    insInput.SetCodeString(m_CodeArray);

                    for (int ii = 0; ii < MAX_INPUT_CODE; ++ii)
                    {
                        // Skips an empty slot.
                        if (insInput.m_InputCodeArray[ii] == null) { continue; }
                        insInput.m_InputCodeArray[ii].GuiComment = false;
                        insInput.m_InputCodeArray[ii].GuiToUpper = true;
                        insInput.m_InputCodeArray[ii].keyboardType = m_KeyboardType;
                        insInput.m_InputCodeArray[ii].validation = m_Valication;

                        if(m_OnChange != null)
                        {
                            insInput.m_InputCodeArray[ii].onChange.Add(m_OnChange);
                        }
                    }
                }
                else
                {
                    insInput.input.GuiComment = m_Comment;
                    insInput.input.label.maxLineCount = m_MaxLine;
                    // A maximum of 1 gives a single-line label. Any other value, including 0 or 3,
                    // makes it multi-line.
                    insInput.input.label.multiLine = (m_MaxLine != 1);
                    insInput.input.characterLimit = m_MaxChar;
                    if(m_OnChange != null)
                    {
                        insInput.input.onChange.Add(m_OnChange);
                    }
                }
            }
        }


        const int MAX_INPUT_CODE = 4;

        private UIInput m_Input;
        private UIInput[] m_InputCodeArray;
        private int m_InputCodeCount;

        public InputInfo(GameObject go) : base(go)
        {
            // Replaces the base class's "Label" lookup with "Label_title".
            titleLabel = Util.GetComponent<UILabel>(go, "Label_title", false);
            m_Input = go.GetComponentInChildren<UIInput>();

            int count = 0;
            for (int i = 0; i < MAX_INPUT_CODE; ++i)
            {
                // The search stops at the first missing box. If InputBox1 and InputBox2 exist but
                // InputBox3 does not, count is 2 and InputBox4 is never looked for.
                GameObject box = Util.FindAllChildrenGameObject(go, "InputBox" + (i + 1));
                if (box == null) { break; }
                // The array is created only when at least one box exists, and IsCode depends on
                // that.
                if (m_InputCodeArray == null) { m_InputCodeArray = new UIInput[MAX_INPUT_CODE]; }
                UIInput input = box.GetComponentInChildren<UIInput>();
                m_InputCodeArray[i] = input;
                input.validation = UIInput.Validation.Alphanumeric;
                input.keyboardType = UIInput.KeyboardType.NamePhonePad;
                input.inputType = UIInput.InputType.Standard;
                // Each box defaults to four characters, the same number as MAX_INPUT_CODE.
                input.characterLimit = MAX_INPUT_CODE;
                input.label.text = string.Empty;
                input.defaultText = string.Empty;
                ++count;
            }

            if (m_InputCodeArray != null)
            {
                if (count == 1)
                {
                    // A single box takes the whole 16-character code.
                    m_InputCodeArray[0].characterLimit = 16;
                }
            }

            m_InputCodeCount = count;
        }

        public UIInput input
        {
            get { return m_Input; }
        }

        public string text
        {
            get { return m_Input.value; }
            set 
            {
                m_Input.value = value;
                m_Input.defaultText = value;
            }
        }

        public bool IsCode
        {
            get { return m_InputCodeArray != null; }
        }

        public string CodeString
        {
            get
            {
                // With no boxes the literal text "Error" is returned.
                if (m_InputCodeCount == 0) { return "Error"; }

                string str = GetString();
                if (m_InputCodeCount == 1)
                {
                    // With one box and a limit of 16, a 16-character entry is returned and a
                    // 15-character one gives an empty string.
                    return (str.Length == m_InputCodeArray[0].characterLimit ? str : string.Empty);
                }
                else
                {
                    // With several boxes the joined code must be exactly 16 characters, such as
                    // four boxes of 4. With two boxes, each needs 8, which SetMaxCodeChara can
                    // allow.
                    return (str.Length == 16 ? str : string.Empty);
                }
            }
        }

        /// <summary>
        /// Returns four entries, with an empty string for each missing box.
        /// </summary>
        public string[] GetCodeString()
        {
            string[] ar = new string[MAX_INPUT_CODE];
            for (int ii = 0; ii < MAX_INPUT_CODE; ++ii)
            {
                // This uses Unity's object check on the slot, so an empty slot reads as false.
                ar[ii] = (m_InputCodeArray[ii]) ? m_InputCodeArray[ii].value : string.Empty;
            }
            return ar;
        }

        public void SetCodeString(string[] code)
        {
            for (int ii = 0; ii < MAX_INPUT_CODE; ++ii)
            {
                if (m_InputCodeArray[ii])
                {
                    m_InputCodeArray[ii].value = (code != null) ? code[ii] : string.Empty;
                }
            }
        }

        public void ClearCodeString()
        {
            // Four empty strings clear every box, which has the same effect as passing null.
            string[] ar = new string[MAX_INPUT_CODE] { string.Empty, string.Empty, string.Empty, string.Empty };

            SetCodeString(ar);
        }

        public string GetString()
        {
            string[] ar = GetCodeString();

            string strRes = string.Empty;
            foreach (var str in ar)
            {
                // Empty values are skipped and the rest are joined with no separator, so "AB12"
                // and "CD34" give "AB12CD34".
                if (!string.IsNullOrEmpty(str))
                {
                    strRes += str;
                }
            }
            return strRes;
        }

        public void SetToUpper(bool bEnable)
        {
            for (int ii = 0; ii < MAX_INPUT_CODE; ++ii)
            {
                if (m_InputCodeArray[ii])
                {
                    m_InputCodeArray[ii].GuiToUpper = bEnable;
                }
            }
        }

        /// <summary>
        /// Applies to every box and overrides the 16-character limit given to a single box.
        /// </summary>
        public void SetMaxCodeChara(int iCount)
        {
            for (int ii = 0; ii < MAX_INPUT_CODE; ++ii)
            {
                if (m_InputCodeArray[ii])
                {
                    m_InputCodeArray[ii].characterLimit = iCount;
                }
            }
        }
    }
}
