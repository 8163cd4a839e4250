/*
 * Static table of UI phrases, each a TranslatedPhrase keyed by the language names English, French
 * and Thai. Each collection initializer calls TranslatedPhrase.Add for every pair, so a repeated
 * language name would throw while the class is being initialized. The properties are settable, so
 * callers can replace a whole phrase.
 */
namespace Renbelia.Allatec.Vault.Data.State.Translations
{
    public static class TranslationsState
    {
        public static TranslatedPhrase EnterPassword { get; set; } = new TranslatedPhrase
        {
            { "English", "Enter Password" },
            { "French", "Entrer le mot de passe" },
            { "Thai", "ใส่รหัสผ่าน" }
        };
        public static TranslatedPhrase Submit { get; set; } = new TranslatedPhrase
        {
            { "English", "Submit" },
            { "French", "Soumettre" },
            { "Thai", "ส่ง" }
        };
        public static TranslatedPhrase NoteFilesEncryptedLocally { get; set; } = new TranslatedPhrase {
            { "English", "Note: Files are encrypted locally, passwords cannot be recovered." },
            { "French", "Remarque : Les fichiers sont cryptés localement, les mots de passe ne peuvent pas être récupérés." },
            { "Thai", "หมายเหตุ: ไฟล์ถูกเข้ารหัสในเครื่อง รหัสผ่านไม่สามารถกู้คืนได้" }
        };

    }
}
