using System.Collections;

namespace Renbelia;

/// <summary>
/// The emoji the emoji keyboard offers, by category.
/// </summary>
public static class EmojiList
{
  /// <summary>
  /// In each category, the first argument is the emoji shown on its tab and the second is the
  /// category's emoji separated by spaces.
  /// </summary>
  public static readonly List<EmojiTabCollection> Categories = new()
  {
    new("😀", "😀 😁 😂 🤣 😃 😄 😅 😆 😉 😊 😋 😎 😍 😘 🙂 🤗 🤩 🤔 😐 😑 😶 🙄 😏 😣 😥 😮 🤐 😯 😪 😫 😴 😌 😛 😜 😝 🤤 😒 😓 😔 😕 🙃 🤑 😲 🙁 😖 😞 😟 😤 😢 😭 😦 😧 😨 😩 🤯 😬 😰 😱 😳 🤪 😵 😡 😠 🤬 😷 🤒 🤕 🤢 🤮 🤧 😇 🤠 🤡 🤥 🤫 🤭 🧐 🤓"),
    new("🐵", "🐵 🐒 🦍 🐶 🐕 🐩 🐺 🦊 🐱 🐈 🦁 🐯 🐅 🐆 🐴 🐎 🦄 🦓 🦌 🐮 🐂 🐃 🐄 🐷 🐖 🐗 🐽 🐏 🐑 🐐 🐪 🐫 🦒 🐘 🦏 🐭 🐁 🐀 🐹 🐰 🐇 🐿 🦔 🦇 🐻 🐨 🐼 🐾 🦃 🐔 🐓 🐣 🐤 🐥 🐦 🐧 🕊 🦅 🦆 🦉 🐸 🐊 🐢 🦎 🐍 🐲 🐉 🦕 🦖 🐳 🐋 🐬 🐟 🐠 🐡 🦈 🐙 🐚 🦀 🦐 🦑 🐌 🦋 🐛 🐜 🐝 🐞"),
    new("🍌", "🍇 🍈 🍉 🍊 🍋 🍌 🍍 🍎 🍏 🍐 🍑 🍒 🍓 🥝 🍅 🥥 🥑 🍆 🥔 🥕 🌽 🌶 🥒 🥦 🍄 🥜 🌰 🍞 🥐 🥖 🥨 🥞 🧀 🍖 🍗 🥩 🥓 🍔 🍟 🍕 🌭 🥪 🌮 🌯 🥙 🥚 🍳 🥘 🍲 🥣 🥗 🍿 🥫 🍱 🍘 🍙 🍚 🍛 🍜 🍝 🍠 🍢 🍣 🍤 🍥 🍡 🥟 🥠 🥡 🍦 🍧 🍨 🍩 🍪 🎂 🍰 🥧 🍫 🍬 🍭 🍮 🍯 🍼 🥛 ☕ 🍵 🍶 🍾 🍷 🍸 🍹 🍺 🍻 🥂 🥃 🥤"),
    new("⚽", "⚽ ⚾ 🏀 🏐 🏈 🏉 🎾 🎳 🏏 🏑 🏒 🏓 🏸 🥊 🥋 🥅 🎯 ⛳ ⛸ 🎣 🎽 🎿 🛷 🥌 🎮 🎲 🧩 ♠ ♥ ♦ ♣ 🃏 🀄 🎴 🎭 🎨 🎼 🎵 🎶 🎤 🎧 🎷 🎸 🎹 🎺 🎻 🥁"),
    new("🔑", "⌚ 📱 💻 ⌨ 🖥 🖨 🖱 💾 💿 📀 📷 📹 🔋 🔌 💡 🔦 📕 📗 📘 📙 📚 📓 📒 📃 📜 📄 📰 🔖 💰 💴 💵 💶 💷 💸 💳 💎 ✉ 📧 📦 ✏ ✒ 🖋 🖊 🖌 🖍 📝 💼 📁 📂 📅 📆 📌 📍 📎 📏 📐 ✂ 🔒 🔓 🔏 🔐 🔑 🗝 🔨 ⛏ ⚒ 🛠 🗡 ⚔ 🔫 🛡 🔧 🔩 ⚙ ⚖ 🔗 ⛓ 🧰 🧲"),
    new("❤", "❤ 🧡 💛 💚 💙 💜 🖤 💔 ❣ 💕 💞 💓 💗 💖 💘 💝 ☮ ✝ ☪ 🕉 ☸ ✡ 🔯 ☯ ☦ ♈ ♉ ♊ ♋ ♌ ♍ ♎ ♏ ♐ ♑ ♒ ♓ ⛎ ⚛ ☢ ☣ ✴ 🆚 💮 ❌ ⭕ 🛑 ⛔ 💯 ❗ ❓ ❕ ❔ ‼ ⁉ ⚠ ✅ ✔ ☑ ➕ ➖ ➗ ✖ ♾ 💲 💱 ©️ ®️ ™️ 🔴 🔵 ⚪ ⚫ ⭐ 🌟 ✨ ⚡ 🔥 💥"),
  };
}

public class EmojiTabCollection : IEnumerable<Emoji>
{
  public string Representative { get; }
  private readonly List<Emoji> emoji;

  public EmojiTabCollection(string representative, string emoji_list)
  {
    Representative = representative;
    // Empty entries are dropped, so repeated spaces are harmless. A token can span several chars,
    // such as a surrogate pair or a sign with a variation selector ("©️"). CodePoint holds the
    // whole token.
    emoji = emoji_list.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => new Emoji(x)).ToList();
  }

  public IEnumerator<Emoji> GetEnumerator() => emoji.GetEnumerator();
  IEnumerator IEnumerable.GetEnumerator() => emoji.GetEnumerator();
}

public class Emoji
{
  public string CodePoint { get; }
  public Emoji(string code_point) => CodePoint = code_point;
  public override string ToString() => CodePoint;
}
