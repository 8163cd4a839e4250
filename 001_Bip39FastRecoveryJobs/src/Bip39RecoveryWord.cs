using System.Runtime.Serialization;

namespace Bip39Fast
{
    /// <summary>
    /// The BIP39 word lists a mnemonic may be written in.
    /// </summary>
    public enum Bip39Language
    {
        English,
        Japanese,
        Spanish,
        ChineseSimplified,
        ChineseTraditional,
        French,
        PortugueseBrazil,
        Czech
    }
    /// <summary>
    /// One word of a damaged mnemonic as the user entered it, with how sure they are of it.
    /// </summary>
    [DataContract]
    public class Bip39RecoveryWord
    {
        public enum ConfidenceLevel
        {
            /// <summary>
            /// The user is unsure of this word; it is swept by the unsure words search.
            /// </summary>
            Unknown,
            /// <summary>
            /// Nothing was entered; any word may stand here.
            /// </summary>
            empty,
            sure
        }
        [DataMember]
        public string Word { get; set; }
        [DataMember]
        public ConfidenceLevel Confidence { get; set; }
        public Bip39RecoveryWord() { }
        public Bip39RecoveryWord(string word, ConfidenceLevel confidence)
        {
            this.Word = word;
            this.Confidence = confidence;
        }
    }
}
