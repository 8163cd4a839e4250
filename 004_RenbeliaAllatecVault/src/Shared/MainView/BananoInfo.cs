/*
 * Renders a Banano information page as a Blazor component. BuildRenderTree first emits an
 * InfoHelper block with a short introduction, then a fixed spacer, then a centered, wrapping row
 * of cards. BuildCards fills that row by turning each entry of the static cards table into a
 * DataPointCard, in table order. Every card gets the same style and typography from the two
 * instance fields. Only the four per-card values come from the table.
 */
using Renbelia.Allatec.Vault.Shared.Cards;
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.MainView
{
    public class BananoInfo : ComponentBase
    {
        /// <summary>
        /// Passed unchanged to every card, so editing it restyles all twelve cards at once.
        /// </summary>
        private string card_style = "display: inline-block; margin: 10px; color: ;";
        private Typo card_typo = Typo.caption;

        /// <summary>
        /// Table order is display order. Adding an entry adds a card with no other change, because
        /// BuildCards reads these four fields by name.
        /// </summary>
        private static readonly (string HeaderText, string ValueText, string Link, string ImgSrc)[] cards =
        {
            ("Banano Website", "The official website of the Banano Core Team.", "https://www.allatec.example/redirect/banano_official", "img/banano.svg"),
            ("Banano Vault", "The official Banano web wallet, supported by the Banano Core Team.", "https://www.allatec.example/redirect/banano_vault", "img/banano_vault.png"),
            ("Banano Miner", "Banano's official free distribution method, contributing CPU power to medical research.", "https://www.allatec.example/redirect/banano_miner", "img/banano_miner.svg"),
            ("Allatec Banano Faucet", "The official Allatec faucet distributing free Banano to everyone.", "https://www.allatec.example/redirect/banano_allatec_faucet", "img/allatec_ban_fade.svg"),
            ("Banano Subreddit", "Reddit's official Banano community", "https://www.allatec.example/redirect/banano_reddit", "img/banano.svg"),
            ("JungleTV", "A video sharing website for the Banano community.", "https://www.allatec.example/redirect/banano_jungle_tv", "img/jungle_tv.svg"),
            ("CryptomonKeys", "A project featuring freely distributed digital trading cards.", "https://www.allatec.example/redirect/banano_crypto_monkey", "img/crypto_monkeys.png"),
            ("Wrapped Banano", "An open-source network bridge connecting Banano to EVM blockchain networks.", "https://www.allatec.example/redirect/banano_wrapped", "img/wrapped_ban.svg"),
            ("Banano Hub", "A community-driven project designed to curate all Banano projects in one source.", "https://www.allatec.example/redirect/banano_hub", "img/ban_hub.png"),
            ("BanBucket", "A comprehensive list of faucets giving out Banano.", "https://www.allatec.example/redirect/banano_faucets", "img/ban_bucket.png"),
            ("The Daily Peel", "A community-sourced newspaper with articles about happenings in the Banano community.", "https://www.allatec.example/redirect/banano_daily_peel", "img/daily_peel.png"),
            ("Banano Creeper", "A network scanner tool for the Banano block-lattice network.", "https://www.allatec.example/redirect/banano_explorer", "img/creeper_dark.svg"),
        };

        /// <summary>
        /// Output order is fixed: the header block, the 20px spacer, then the card grid.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<InfoHelper>(0);
            builder.AddAttribute(1, "SaveTag", "banano");
            builder.AddAttribute(2, "Header", "Explore Banano");
            // The introduction text is wrapped in a RenderFragment and passed as ChildContent, so
            // InfoHelper decides where it appears relative to the Header.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(infoBuilder =>
            {
                infoBuilder.OpenComponent<MudText>(4);
                infoBuilder.AddAttribute(5, "Typo", Typo.body1);
                infoBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddMarkupContent(7,
                        "\r\n        Banano is a fast, feeless, potassium-filled cryptocurrency built for an active, meme-based community. One defining characteristic of the Banano community is its dedication to free distribution. <br>" +
                        "\r\n        <br>" +
                        "\r\n        Below is a list of resources to help you navigate 'The Jungle'.<br>")));
                // This closes MudText inside the fragment's own builder. The outer InfoHelper is
                // closed separately on builder after the fragment is defined.
                infoBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // A raw markup spacer that separates the InfoHelper block from the card grid.
            builder.AddMarkupContent(8, "\r\n<div style=\"height: 20px;\"></div>\r\n");

            // The outer full-width flex div centers the inner div, which caps the grid at 1050px.
            // MudStack is set to a row with flex-wrap, so the cards flow onto as many lines as the
            // width requires.
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "style", "width: 100%; display:flex; justify-content: center; align-content: center;");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "style", "max-width: 1050px;");
            builder.OpenComponent<MudStack>(13);
            builder.AddAttribute(14, "Justify", (Justify?)Justify.Center);
            builder.AddAttribute(15, "Row", true);
            builder.AddAttribute(16, "Style", "flex-wrap: wrap;");
            // Only the BuildCards delegate is passed here. It runs later, when MudStack renders
            // its child content, not during this call.
            builder.AddAttribute(17, "ChildContent", (RenderFragment)BuildCards);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildCards(RenderTreeBuilder builder)
        {
            // Blazor diffs frames by sequence number, so each pass of the loop reuses the same
            // fixed numbers 18 to 27 instead of deriving them from i.
            for (int i = 0; i < cards.Length; i++)
            {
                // Whitespace is added only between cards: the twelve entries produce eleven
                // separators and none before the first card.
                if (i > 0)
                {
                    builder.AddMarkupContent(18, "\r\n            ");
                }

                var card = cards[i];
                builder.OpenComponent<DataPointCard>(19);
                // These four attributes have the same values for every card. Only the four
                // attributes that follow vary per table entry.
                builder.AddAttribute(20, "OpenInBrowser", true);
                builder.AddAttribute(21, "Style", card_style);
                builder.AddAttribute(22, "Target", "_blank");
                builder.AddAttribute(23, "Typo", card_typo);
                builder.AddAttribute(24, "HeaderText", card.HeaderText);
                builder.AddAttribute(25, "ValueText", card.ValueText);
                builder.AddAttribute(26, "Link", card.Link);
                builder.AddAttribute(27, "ImgSrc", card.ImgSrc);
                builder.CloseComponent();
            }
        }
    }
}
