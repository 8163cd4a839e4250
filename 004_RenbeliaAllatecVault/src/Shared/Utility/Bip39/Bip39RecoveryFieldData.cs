using Bip39Fast;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;

namespace Renbelia.Allatec.Vault.Shared.Utility.Bip39
{
    /// <summary>
    /// The data of one word field of the recovery grid: the entered text and how sure the user is
    /// of it. Typing raises OnChange, whose handler stores the text through Override; text set by
    /// the grid itself (a paste spread over fields) goes through SetValueImmutable.
    /// </summary>
    public class Bip39RecoveryFieldData
    {
        public int Index { get; set; }
        public string Text { get; private set; } = "";
        public Bip39RecoveryWord.ConfidenceLevel Confidence { get; private set; } = Bip39RecoveryWord.ConfidenceLevel.sure;
        public bool LockLeft { get; set; }
        public bool LockEnd { get; set; }
        public Bip39GridField Element { get; set; }
        public event EventHandler<Bip39RecoverFieldDataChangeArgs> OnChange;
        public event EventHandler<EventArgs> OnChangePost;

        public string DisplayText
        {
            get { return Text; }
            // The setter does not store the value; it only raises OnChange. With no handler
            // attached, typed text is dropped and Text keeps its old value.
            set { OnChange?.Invoke(this, new Bip39RecoverFieldDataChangeArgs(this, value)); }
        }
        /// <summary>
        /// A field with no text shows the empty icon and colour, whatever Confidence holds.
        /// </summary>
        public string ConfidenceIcon => GetConfidenceIcon(string.IsNullOrEmpty(Text) ? Bip39RecoveryWord.ConfidenceLevel.empty : Confidence);
        public Color ConfidenceColor => GetConfidenceColor(string.IsNullOrEmpty(Text) ? Bip39RecoveryWord.ConfidenceLevel.empty : Confidence);

        public void Override(string text)
        {
            // Null is stored as "" so Text is never null.
            Text = text ?? "";
            OnChangePost?.Invoke(this, EventArgs.Empty);
            // Refresh is not awaited, so the field redraws without blocking the caller.
            _ = Element?.Refresh();
        }
        public void SetValueImmutable(string text) => Override(text);
        public void ToggleConfidenceLevel(MouseEventArgs args)
        {
            // Toggles only between sure and Unknown. Empty is never stored; it is derived from
            // empty Text.
            Confidence = Confidence == Bip39RecoveryWord.ConfidenceLevel.sure ? Bip39RecoveryWord.ConfidenceLevel.Unknown : Bip39RecoveryWord.ConfidenceLevel.sure;
            _ = Element?.Refresh();
        }
        public Bip39RecoveryWord ToRecoveryWord(Bip39Language language)
        {
            // Trimmed and lowercased, so " Abandon " becomes "abandon". A blank field gives an
            // empty word with empty confidence, whatever Confidence holds.
            var word = Text.Trim().ToLowerInvariant();
            return new Bip39RecoveryWord(word, word.Length == 0 ? Bip39RecoveryWord.ConfidenceLevel.empty : Confidence);
        }
        public static string GetConfidenceIcon(Bip39RecoveryWord.ConfidenceLevel level) => level switch
        {
            Bip39RecoveryWord.ConfidenceLevel.sure => Icons.Material.Filled.CheckCircle,
            Bip39RecoveryWord.ConfidenceLevel.Unknown => Icons.Material.Filled.Help,
            _ => Icons.Material.Outlined.Circle,
        };
        public static Color GetConfidenceColor(Bip39RecoveryWord.ConfidenceLevel level) => level switch
        {
            Bip39RecoveryWord.ConfidenceLevel.sure => Color.Success,
            Bip39RecoveryWord.ConfidenceLevel.Unknown => Color.Warning,
            _ => Color.Default,
        };
    }
}
