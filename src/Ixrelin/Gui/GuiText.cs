/*
 * Turns text ids into displayable strings, and loads the packed text resources those ids are
 * looked up in. GuiText resolves a string starting with '$' through Api.GetTextResource, trying a
 * variant with an upper-cased language letter first in worldwide service. It then splits off
 * '|'-separated answers and substitutes line breaks and the player name. GuiFormatArg pairs a
 * GuiText with a count and formats it through IFormattable as article, plural, bare text or
 * number. ZtrUtil.ParseZtr decodes a byte blob into a name-to-GuiTxtResInfo dictionary, and
 * GuiTxtResManager keeps one such dictionary per resource id and searches all of them by name.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Ixrelin.Gui
{
    /// <summary>
    /// GameUI表示用文字構造体.
    /// </summary>
    public struct GuiText
    {

        // 固定文字列.
        static string s_null = string.Empty;
        /// <summary>
        /// Only the first '|' separates the sentence from the answers; each later '|' separates one
        /// answer from the next.
        /// </summary>
        static char[] s_split = { '|' };
        /// <summary>
        /// Marker replaced by the platform newline in the display text, so "A@rB" becomes A, a
        /// newline, then B.
        /// </summary>
        static string s_lineFeed = "@r";
        static string s_playerName = "player_name";
        /// <summary>
        /// Hash of the actor value that GetTalker swaps for the user's name, computed once at type
        /// initialisation.
        /// </summary>
        static int s_playerNameHashCode = s_playerName.GetHashCode();
        static string s_newLine = System.Environment.NewLine;

        /// <summary>
        /// 文字列.
        /// </summary>
        private GuiTxtResInfo m_textResourceInformation;
        /// <summary>
        /// The raw input (null becomes empty), the resource text and the display text are kept
        /// apart, so GetText returns the unprocessed resource text while GetDisplayText returns the
        /// edited one.
        /// </summary>
        private string m_originalString;
        private string m_resourceString;
        private string m_displayString;
        /// <summary>
        /// Number of answers after the first '|'; it is zero, with a null array, when the text has
        /// no '|'.
        /// </summary>
        private int m_numberOfAnswer;
        private string[] m_answerArray;


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sentence"></param>
        public GuiText(string sentence)
        {
            m_originalString = ((sentence == null) ? s_null : sentence);
            m_textResourceInformation = null;
            // Only strings beginning with '$' are treated as resource keys; any other input is
            // used literally.
            if (!string.IsNullOrEmpty(m_originalString) && m_originalString[0] == '$')
            {
                if (GuiManager.Instance.IsServiceWorldWide())
                {
                    // The second character is taken as a language letter and upper-cased, so
                    // "$xABC" is first looked up as "$XABC"; if that lookup finds nothing, or the
                    // service is not worldwide, the key is looked up unchanged.
                    string language = m_originalString.Substring(1, 1);
                    string tempString = "$" + language.ToUpper() + m_originalString.Remove(0, 2);
                    m_textResourceInformation = Api.GetTextResource(tempString);
                }
                if (m_textResourceInformation == null)
                {
                    m_textResourceInformation = Api.GetTextResource(m_originalString);
                }
            }
            // Falls back to the original string when no resource is found, so an unknown key is
            // shown as-is, '$' included.
            m_resourceString = (m_textResourceInformation != null) ? m_textResourceInformation.text : m_originalString;
            m_displayString = m_resourceString;

            // For "Go?|Yes|No" the display text becomes "Go?", AnswerArray holds "Yes" and "No",
            // and NumAnswer is 2; a trailing '|' alone yields one empty answer.
            int indx = m_displayString.IndexOf('|');
            if (indx >= 0)
            {
                m_answerArray = m_displayString.Substring(indx + 1).Split(s_split);
                m_numberOfAnswer = m_answerArray.Length;
                m_displayString = m_displayString.Substring(0, indx);
            }
            else
            {
                m_answerArray = null;
                m_numberOfAnswer = 0;
            }

            // These substitutions run after the answer split, so they change the sentence only,
            // never the answers.
            m_displayString = m_displayString.Replace(s_lineFeed, s_newLine);
            m_displayString = m_displayString.Replace("$(#player_name)", Api.GetUserName(true));
        }

        /// <summary>
        /// Get Text.
        /// </summary>
        /// <returns></returns>
        public string GetText()
        {
            // Returns the resource text before the answer split and substitutions.
            return m_resourceString;
        }

        /// <summary>
        /// Get Talker.
        /// </summary>
        /// <returns></returns>
        public string GetTalker()
        {
            // Empty when there is no resource info or no actor; an actor whose hash equals that of
            // player_name is replaced by the user's name.
            return (m_textResourceInformation != null
                && !string.IsNullOrEmpty(m_textResourceInformation.actor))
                ? ((m_textResourceInformation.actor.GetHashCode() != s_playerNameHashCode) ? m_textResourceInformation.actor : Api.GetUserName(true)) : s_null;
        }

        /// <summary>
        /// Get Original Text.
        /// </summary>
        public string OriginalText
        {
            get { return m_originalString; }
        }

        /// <summary>
        /// Get Display Text.
        /// </summary>
        /// <returns></returns>
        public string GetDisplayText()
        {
            return m_displayString;
        }

        /// <summary>
        /// Get Has Text.
        /// </summary>
        /// <returns></returns>
        public bool HaveText()
        {
            // Tests the resource text rather than the display text, so "|Yes" still counts as
            // having text.
            return !string.IsNullOrEmpty(GetText());
        }

        /// <summary>
        /// Get Number Of Answer.
        /// </summary>
        public int NumAnswer
        {
            get { return m_numberOfAnswer; }
        }

        /// <summary>
        /// Get Answer Array.
        /// </summary>
        public string[] AnswerArray
        {
            get { return m_answerArray; }
        }

        /// <summary>
        /// Get Text Resource Information.
        /// </summary>
        public GuiTxtResInfo TxtResInfo
        {
            get { return m_textResourceInformation; }
        }

        /// <summary>
        /// Get Have Plural.
        /// </summary>
        /// <param name="iCount"></param>
        /// <returns></returns>
        public string GetPlural(int iCount)
        {
            // Without resource info there is no plural form, so the result is empty rather than
            // the display text.
            if (m_textResourceInformation == null)
            {
                return string.Empty;
            }
            // The plural field is used only when Util.isPlural accepts the count and the field is
            // non-empty; otherwise the singular display text is returned.
            return Util.isPlural(iCount) && !string.IsNullOrEmpty(m_textResourceInformation.plural) ? m_textResourceInformation.plural : GetDisplayText();
        }

        /// <summary>
        /// Get Article.
        /// </summary>
        /// <returns></returns>
        public string GetArticle()
        {
            // A stored article wins; otherwise the result is "a" for the us language and null for
            // any other language.
            return (m_textResourceInformation == null || string.IsNullOrEmpty(m_textResourceInformation.article))
                ? (GuiManager.Instance.lang == Constants.Lang.us) ? "a" : null : m_textResourceInformation.article;
        }

    }

    /// <summary>
    /// GameUI表示用文字フォーマット構造体.
    /// </summary>
    public struct GuiFormatArg : IFormattable
    {

        /// <summary>
        /// 文字列.
        /// </summary>
        private GuiText m_Text;
        /// <summary>
        /// The count both picks singular or plural wording and is the value printed by the numeric
        /// formats.
        /// </summary>
        private int m_iCount;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="textId"></param>
        /// <param name="iCount"></param>
        public GuiFormatArg(string textId, int iCount)
        {
            m_Text = Util.GetGuiText(textId);
            m_iCount = iCount;
        }

        /// <summary>
        /// DictConstructor.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="iCount"></param>
        public GuiFormatArg(GuiText text, int iCount)
        {
            m_Text = text;
            m_iCount = iCount;
        }

        /// <summary>
        /// Get String.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Default format G gives the article or plural form, whereas the three-argument
            // overload treats a null or empty format as D.
            return ToString("G", (IFormatProvider)GuiManager.Instance.cultureInfo);
        }

        /// <summary>
        /// Get String.
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public string ToString(string format)
        {
            return ToString(format, (IFormatProvider)GuiManager.Instance.cultureInfo);
        }

        /// <summary>
        /// Get String.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        public string ToString(string format, IFormatProvider provider)
        {
            // A null or empty format prints the count, unlike the parameterless overload.
            if (string.IsNullOrEmpty(format)) format = "D";

            if (provider == null) provider = GuiManager.Instance.cultureInfo;

            CultureInfo culture = provider as CultureInfo;
            if (culture == null) culture = GuiManager.Instance.cultureInfo;

            string displayText = m_Text.GetDisplayText();
            string worlArticle;

            // Only the first character picks the branch, so "G2" acts as G, while the numeric
            // branch passes the whole format string to int.ToString.
            switch (format[0])
            {
                case 'A': case 'a':
                case 'G':
                case 'g':
                    // Plural case: for count 3 in the us language the result is the culture digit
                    // string for 3, a space and the plural form; other languages give the display
                    // text, '×', then the digits.
                    if (Util.isPlural(m_iCount))
                    {
                        if (GuiManager.Instance.lang == Constants.Lang.us)
                        {
                            return string.Format("{0} {1}", Util.GetCultureDigitString(m_iCount, 0), m_Text.GetPlural(m_iCount));
                        }
                        else
                        {
                            return string.Format("{0}×{1}", displayText, Util.GetCultureDigitString(m_iCount, 0));
                        }
                    }

                    // Singular case: the article and the display text are joined by a space, as in
                    // "a sword"; a null or empty article returns the display text alone.
                    worlArticle = m_Text.GetArticle();
                    if (string.IsNullOrEmpty(worlArticle)) return displayText;

                    return string.Format("{0} {1}", worlArticle, displayText);

                case 'S': case 's':
                    return displayText;
                case 'D':
                case 'd':
                case 'N':
                case 'X':
                case 'n':
                case 'x':
                    return m_iCount.ToString(format, provider);
                default:
                    // Any other leading character, for example 'F', throws FormatException, which
                    // reaches callers such as string.Format.
                    throw new FormatException(string.Format("The {0} format string is not supported.", format));
            }
        }

    }

    /// <summary>
    /// ZIG互換テキスト形式変換処理.
    /// </summary>
    class ZtrUtil
    {
        /// <summary>
        /// Each table entry is three bytes: a code byte followed by the two bytes it stands for.
        /// </summary>
        private const int tableItemSize = 3; // Huffmanデータテーブル1項目あたりのバイト数.
        /// <summary>
        /// ParseZtr expands the packed raw data in chunks of at most this many output bytes.
        /// </summary>
        private const int blockSize = 4096; // Qck1圧縮されるデータブロックのバイト数.

        /// <summary>
        /// Byte stack of fixed capacity 256 holding pending expansion bytes; pushing a 257th byte
        /// or popping when empty throws IndexOutOfRangeException from the array access.
        /// </summary>
        private class Stack
        {
            private static int maxSize = 256;
            private int size;
            private byte[] data = new byte[maxSize];
            public void Push(byte b) { data[size++] = b; }
            public byte Pop() { return data[--size]; }
            public bool Empty() { return size == 0; }
        }

        /// <summary>
        /// Expands a byte range lazily, one output byte per GetNext call, carrying pending bytes on
        /// its stack between calls.
        /// </summary>
        private class BpeDecoder
        {
            private byte[] data;
            private int dataOffset;
            private int dataEnd;
            private byte[] table;
            private int tableOffset;
            private int tableEnd;
            private Stack stack = new Stack();
            public BpeDecoder(byte[] data, int dataOffset, int dataSize, byte[] table, int tableOffset, int tableSize)
            {
                this.data = data;
                this.dataOffset = dataOffset;
                dataEnd = dataOffset + dataSize;
                this.table = table;
                this.tableOffset = tableOffset;
                tableEnd = tableOffset + tableSize;
            }
            /// <summary>
            /// Linear scan returning the array index of the first entry whose code byte matches, or
            /// -1.
            /// </summary>
            private int FindTable(byte c)
            {
                for (int i = tableOffset, l = (int)tableEnd; i < l; i += tableItemSize)
                {
                    if (table[i] == c) return i;
                }
                return -1;
            }
            /// <summary>
            /// Retargets the decoder to a new data range and table without clearing its stack, so
            /// bytes still pending from the previous range come out first.
            /// </summary>
            public void reset(byte[] data, int dataOffset, int dataSize, byte[] table, int tableOffset, int tableSize)
            {
                this.data = data;
                this.dataOffset = dataOffset;
                dataEnd = dataOffset + dataSize;
                this.table = table;
                this.tableOffset = tableOffset;
                tableEnd = tableOffset + tableSize;
            }
            public bool HasNext()
            {
                if (!stack.Empty()) return true;
                // Pending stack bytes count as remaining even after the data range is exhausted.
                return dataOffset < dataEnd;
            }
            public byte GetNext()
            {
                // With entries X→(a,b) and a→(c,d), reading X pushes b, then a matches and pushes
                // d, and c is returned; the next two calls return d, then b.
                byte c = stack.Empty() ? data[dataOffset++] : stack.Pop();
                int tableIndex = -1;
                while ((tableIndex = FindTable(c)) >= 0)
                {
                    stack.Push(table[tableIndex + 2]);
                    c = table[tableIndex + 1];
                }
                return c;
            }
            public int GetDataOffset()
            {
                return dataOffset;
            }
        }

        /// <summary>
        /// Bytes 12 34 56 78 give 0x12345678; the caller's offset advances by four.
        /// </summary>
        private static uint readUInt32BE(byte[] data, ref int offset)
        {
            var ret = ((uint)data[offset] << 24) | ((uint)data[offset + 1] << 16) | ((uint)data[offset + 2] << 8) | (data[offset + 3]);
            offset += 4;
            return ret;
        }
        /// <summary>
        /// Counts bytes up to the first zero or the end of the array, so an unterminated string
        /// runs to the end.
        /// </summary>
        private static int strLen(byte[] s, int offset)
        {
            int len = 0;
            for (int i = offset; i < s.Length; i++)
            {
                if (s[i] == 0) break;
                len++;
            }
            return len;
        }
        /// <summary>
        /// Eager form of the BpeDecoder expansion: writes up to outSize literal bytes into result,
        /// advances both offsets through ref, and stops early when the input range ends. The second
        /// byte of a pair is pushed first, so the first one pops next.
        /// </summary>
        private static void expandPairs(byte[] data, ref int dataOffset, int dataSize, int outSize, byte[] result, ref int resultOffset,
            byte[] table, int tableOffset, int tableSize)
        {
            int dataEnd = dataOffset + dataSize;
            // Entries are scanned by index, so any remainder of tableSize beyond a multiple of
            // three is ignored.
            int tableSizeCnt = tableSize / tableItemSize;
            int i;
            int ti;
            Stack datastack = new Stack();
            for (i = 0; i < (int)outSize; )
            {
                byte c2;
                if (!datastack.Empty())
                {
                    c2 = datastack.Pop();
                }
                else
                {
                    if (dataOffset >= dataEnd)
                    {
                        break;
                    }
                    c2 = data[dataOffset++];
                }
                for (ti = 0; ti < (int)tableSizeCnt; ti++)
                {
                    var tableIdx = tableOffset + ti * tableItemSize;
                    if (table[tableIdx] == c2)
                    {
                        datastack.Push(table[tableIdx + 2]);
                        datastack.Push(table[tableIdx + 1]);
                        break;
                    }
                }
                // Only a byte that matched no entry is output and counts toward outSize.
                if (ti == (int)tableSizeCnt)
                {
                    result[resultOffset++] = c2;
                    i++;
                }
            }
        }

        /// <summary>
        /// Reads the text up to its zero terminator, then records of a one-byte key and a
        /// zero-terminated value until a zero byte stands where the next key would be. Keys 1 to 5
        /// fill actor, gentive, plural, article and article2, and other keys are skipped. The
        /// padding in ParseZtr supplies the closing zeros this needs.
        /// </summary>
        private static GuiTxtResInfo MakeTxtResInfo(System.Text.Encoding enc, byte[] data)
        {
            GuiTxtResInfo ri = new GuiTxtResInfo();
            int d = 0;
            while (data[d] != 0) d++; //read null-terminated text and move offset the terminator.
            ri.text = enc.GetString(data, 0, d);
            d++;
            while (data[d] != 0)
            {
                var k = data[d++];
                var start = d;
                while (data[d] != 0) d++;
                var option = enc.GetString(data, start, d - start);
                d++;
                switch (k)
                {
                    case 1: ri.actor = option; break;
                    case 2: ri.gentive = option; break;
                    case 3: ri.plural = option; break;
                    case 4: ri.article = option; break;
                    case 5: ri.article2 = option; break;
                    default: break;
                }
            }
            return ri;
        }

        public static System.Collections.Generic.Dictionary<string, GuiTxtResInfo> ParseZtr(byte[] ztr, System.Text.Encoding enc)
        {
            int offset = 0;

            // The header is five big-endian words: a magic value, a file type that must be 1, the
            // entry count, the unpacked raw data size, and the number of block offsets that
            // follow. Any mismatch returns null rather than throwing.
            uint magic = readUInt32BE(ztr, ref offset);

            if (magic != (uint)0)
            { //magic number of text resource
                return null;
            }
            else
            {
                const uint ztr_metadata_type = 1;

                uint result_filetype = readUInt32BE(ztr, ref offset);
                if (result_filetype != ztr_metadata_type)
                {
                    return null;
                }

                uint numFiles = readUInt32BE(ztr, ref offset);
                uint RawDataSize = readUInt32BE(ztr, ref offset);
                uint CompressMethod = readUInt32BE(ztr, ref offset);


                /*************************************************************/
                // Read DataFileOffsets in ZTR
                uint[] DataFileOffsets = new uint[CompressMethod];
                // CompressMethod is used as the number of block offsets; each offset is relative
                // to ztrDataOffset below.
                for (uint i = 0; i < CompressMethod; i++)
                {
                    DataFileOffsets[i] = readUInt32BE(ztr, ref offset);
                }

                /*************************************************************/
                // Read Names in ZTR
                uint[] Names = new uint[numFiles];
                // One packed word per entry, decoded in the final loop.
                for (uint i = 0; i < numFiles; i++)
                {
                    Names[i] = readUInt32BE(ztr, ref offset);
                }

                /*************************************************************/

                // Read Raw Data ztr
                string[] FileNames = new string[numFiles];
                byte[] RawData = new byte[RawDataSize];

                int resultOffset = 0;
                int dataOffset = (int)offset;
                // Each chunk is a big-endian table size, the table, then packed bytes, and
                // expandPairs leaves dataOffset at the next chunk; with RawDataSize 5000 the first
                // chunk yields 4096 bytes and the second 904.
                while (resultOffset < RawDataSize)
                {
                    uint DataSize = readUInt32BE(ztr, ref dataOffset);

                    /*************************************************************/
                    // get huffman tree
                    int startHuffman = dataOffset;
                    dataOffset += (int)DataSize;

                    // read data
                    int outSize = Math.Min((int)(RawDataSize - resultOffset), blockSize);
                    expandPairs(ztr, ref dataOffset, ztr.Length - dataOffset, outSize, RawData, ref resultOffset,
                        ztr, startHuffman, (int)DataSize);
                }

                int off = 0;
                // The raw data holds the entry names as consecutive zero-terminated ASCII strings,
                // in the same order as Names.
                for (uint i = 0; i < numFiles; i++)
                {
                    int l = strLen(RawData, off);
                    FileNames[i] = System.Text.Encoding.ASCII.GetString(RawData, off, l);
                    off += l + 1;
                }

                /*************************************************************/
                // Data Read complete, read have all data
                var retDic = new System.Collections.Generic.Dictionary<string, GuiTxtResInfo>();

                // Block offsets count from the first byte after the packed raw data.
                int ztrDataOffset = dataOffset;

                uint highFileNo = 0;
                uint grpNo = 0;

                for (uint i = 0; i < numFiles; i++)
                {
                    uint result = Names[i];
                    // A name word holds a block index in the top byte, a count of decoded bytes to
                    // skip in the next byte, and a start offset into the block's packed data in
                    // the low 16 bits; 0x0203000A means block 2, skip 3, offset 10.
                    uint fileNo = (result >> 24) & 0xff;
                    uint textNo = ((result >> 16) & 0xff);

                    uint dictNo = (result & 0xffff);

                    // The block byte wraps at 256: when it drops below the previous entry's byte,
                    // 256 more is added for all later entries, so raw bytes 255 then 0 map to
                    // blocks 255 and 256.
                    if( fileNo < highFileNo )
                    {
                        grpNo += 256;
                    }
                    fileNo += grpNo;

                    uint target = (uint)fileNo;

                    // internal element offset
                    /* Rebuild sharc.Decompress */
                    int blk = ztrDataOffset + (int)DataFileOffsets[target];
                    int blk_end = ztrDataOffset + (int)DataFileOffsets[target + 1];

                    // A block starts with a big-endian table size and the table; its packed data
                    // follows.
                    uint tmp_dictSize = (uint)ztr[blk] << 24 |
                        (uint)ztr[blk + 1] << 16 |
                        (uint)ztr[blk + 2] << 8 |
                        ztr[blk + 3];

                    uint treeOffset = (uint)blk + 4;

                    uint graph_offset = (uint)treeOffset + (uint)tmp_dictSize + (uint)dictNo;
                    uint graph_size = (uint)blk_end - graph_offset;

                    var bpeDecoder = new BpeDecoder(ztr, (int)graph_offset, (int)graph_size, ztr, (int)treeOffset, (int)tmp_dictSize);

                    // Skips textNo decoded bytes, so an entry can start inside an expanded pair.
                    for (uint j = 0; j < textNo; j++)
                    {
                        bpeDecoder.GetNext();
                    }
                    var data = new System.Collections.Generic.List<byte>();
                    var c = 0;
                    // Reads until two zero bytes in a row, which end the text and its option
                    // records. When a block runs out, decoding continues at the start of the next
                    // block's data with that block's table, and stops when no end offset exists
                    // for a further block.
                    for (; c < 2; )
                    {
                        if (!bpeDecoder.HasNext())
                        {
                            target++;
                            if (target + 1 >= CompressMethod)
                            {
                                break;
                            }
                            //次の項目へ進む必要がある
                            blk = ztrDataOffset + (int)DataFileOffsets[target];
                            blk_end = ztrDataOffset + (int)DataFileOffsets[target + 1];
                            tmp_dictSize = (uint)ztr[blk] << 24 |
                                (uint)ztr[blk + 1] << 16 |
                                (uint)ztr[blk + 2] << 8 |
                                ztr[blk + 3];
                            treeOffset = (uint)blk + 4;
                            graph_offset = (uint)treeOffset + (uint)tmp_dictSize;
                            bpeDecoder.reset(ztr, (int)graph_offset, blk_end - (int)graph_offset, ztr, (int)treeOffset, (int)tmp_dictSize);
                        }

                        //ヌル終端が2つ現れるまで結果を連結する
                        byte nextChar = bpeDecoder.GetNext();
                        data.Add(nextChar);
                        if (nextChar == 0)
                        {
                            c++;
                        }
                        else
                        {
                            c = 0;
                        }
                    }

                    // add null-terminated strings
                    switch (data.Count)
                    {
                        case 0: //0バイトになることはめったにないケース. でも一応.
                            data.Add((byte)0);
                            data.Add((byte)0);
                            break;
                        case 1:
                            if (data[0] != 0) data.Add((byte)0);
                            data.Add((byte)0);
                            break;
                        default:
                            if (data[data.Count - 1] != 0)
                            {
                                data.Add((byte)0);
                                data.Add((byte)0);
                            }
                            else if (data[data.Count - 2] != 0)
                            {
                                data.Add((byte)0);
                            }
                            break;
                    }

                    // Dictionary.Add throws ArgumentException if two entries share a name.
                    retDic.Add(FileNames[i], MakeTxtResInfo(enc, data.ToArray()));

                    // Keeps the raw block byte for the next entry's wrap check.
                    highFileNo = fileNo & (uint)0xff;
                }
                return retDic;
            }
        }
    }

    /// <summary>
    /// ZIG互換テキスト情報.
    /// </summary>
    public class GuiTxtResInfo
    {
        /**
         * テキスト
         */
        public string text;
        /**
         * テキストで使われる名前
         */
        public string actor;

        //日本語版の情報喃語テキスト版にはいらないけどとりあえずは残す.
        /**
         * 対象物についての所有格表現名
         */
        public string gentive;
        /**
         * 複数形
         */
        public string plural;
        /**
         * 使用すべき冠詞
         */
        public string article;
        /**
         * 代わりに使える別の冠詞
         */
        public string article2;
    }

    /// <summary>
    /// GUIテキストヘルパー.
    /// ファイル読み書きなどに依存..
    /// </summary>
    public class GuiTxtResManager
    {

        /// <summary>
        /// Outer key is the resource id given to Add; each inner dictionary maps entry names to
        /// their text info.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, GuiTxtResInfo>> txtResources = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, GuiTxtResInfo>>();

        /// <summary>
        /// UTF-8 without a byte-order mark; invalid bytes are replaced rather than throwing.
        /// </summary>
        private static System.Text.Encoding s_encoding = new System.Text.UTF8Encoding(false, false);

        /// <summary>
        /// テキスト検索処理
        /// 内部に持っている辞書オブジェクトから.
        /// 複数個の辞書オブジェクトを検索
        /// </summary>
        /// <param name="name">テキスト名（対象：処理、キャラ、ゲーム名などの名称）</param>
        public GuiTxtResInfo GetTxtRes(string name)
        {
            // Dictionary enumeration order is not specified, so when several resources hold the
            // same name, which match is returned should not be relied on.
            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<string, GuiTxtResInfo>> kv in txtResources)
            {
                GuiTxtResInfo result = null;
                if (kv.Value.TryGetValue(name, out result))
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// テキスト読み込み追加処理.
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="data"></param>
        public void Add(string resourceId, byte[] data)
        {
            // Throws if resourceId was already added; a blob that ParseZtr rejects is stored as
            // null.
            txtResources.Add(resourceId, ZtrUtil.ParseZtr(data, s_encoding));
        }

        /// <summary>
        /// テキスト削除処理
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public void Remove(string resourceId)
        {
            // The indexer throws KeyNotFoundException for an id that was never added.
            txtResources[resourceId].Clear();     // リソース内の辞書要素をクリア
            txtResources.Remove(resourceId);      // リソースをクリア
        }

        /// <summary>
        /// テキスト存在有無判定プロパティ.
        /// </summary>
        public bool IsEmpty
        {
            // True only when no resource id is stored, however many entries each resource holds.
            get { return (txtResources.Count == 0) ? true : false; }
        }
    }
}
