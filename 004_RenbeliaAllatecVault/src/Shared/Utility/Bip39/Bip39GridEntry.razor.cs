/*
 * Lays out 24 word inputs as six rows of four Bip39GridField components, each bound to one shared
 * Bip39RecoveryFieldData in Fields, and keeps the rendered components in field_elements.
 * OnInitialized numbers every data object and subscribes to its change events, so an edit in any
 * cell reaches OnFieldChange here. OnFieldChange can rewrite neighbouring cells when several words
 * arrive at once. GetMnemonic later reads all 24 data objects in order and converts them for the
 * chosen Language.
 */
using Bip39Fast;
using Bip39Fast.RecoveryJobs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;

namespace Renbelia.Allatec.Vault.Shared.Utility.Bip39
{
    public class Bip39GridEntry : ComponentBase
    {
        [Parameter, EditorRequired]
        public Bip39Language Language { get; set; }
        [Parameter]
        public bool Disabled { get; set; } = false;

        /// <summary>
        /// Holds one data object per cell, with index i being cell i in row-major order.
        /// OnInitialized must run before any edit so each object carries its Index and raises its
        /// events here.
        /// </summary>
        public Bip39RecoveryFieldData[] Fields = CreateRecoveryFields();
        public Bip39GridField[] field_elements = new Bip39GridField[24];

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            for (int row = 0; row < 6; row++)
            {
                // Copied per iteration because the row fragment runs only after this loop has
                // finished, when row would already be 6. fieldIndex below is declared inside the
                // loop body for the same reason.
                int rowIndex = row;
                builder.OpenComponent<MudStack>(0);
                builder.AddAttribute(1, "Row", true);
                builder.AddAttribute(2, "Style", "display: block;");
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    for (int column = 0; column < 4; column++)
                    {
                        // Gives the row-major position: for example, row 2, column 1 gives 1 + 2*4
                        // = 9, so that cell is labelled 10.
                        int fieldIndex = column + rowIndex * 4;
                        rowBuilder.OpenComponent<Bip39GridField>(4);
                        rowBuilder.AddAttribute(5, "Data", Fields[fieldIndex]);
                        rowBuilder.AddAttribute(6, "Index", fieldIndex);
                        rowBuilder.AddAttribute(7, "Language", Language);
                        rowBuilder.AddAttribute(8, "Disabled", Disabled);
                        // True only for index 23, the one cell that shows the extra end-lock
                        // toggle.
                        rowBuilder.AddAttribute(9, "IsLast", fieldIndex == field_elements.Length - 1);
                        rowBuilder.AddComponentReferenceCapture(10, element => field_elements[fieldIndex] = (Bip39GridField)element);
                        rowBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudItem>(11);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudPaper>(13);
                itemBuilder.AddAttribute(14, "Width", "100%");
                itemBuilder.AddAttribute(15, "Style", "display: block;");
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private static Bip39RecoveryFieldData[] CreateRecoveryFields()
        {
            Bip39RecoveryFieldData[] fields = new Bip39RecoveryFieldData[24];
            for(int i=0;i<24;i++)
            {
                fields[i] = new Bip39RecoveryFieldData();
            }
            return fields;
        }

        protected override void OnInitialized()
        {
            for (int i = 0; i < 24; i++)
            {
                Fields[i].Index = i;
                Fields[i].OnChange += OnFieldChange;
                Fields[i].OnChangePost += OnChangePost;
            }
        }

        private void OnFieldChange(object sender, Bip39RecoverFieldDataChangeArgs args)
        {
            // A cleared input empties only the edited cell and leaves every other cell as it is.
            if (String.IsNullOrEmpty(args.NewValue))
            {
                args.Item.Override("");
                return;
            }

            var items = ParseInput(args.NewValue);
            var words = args.NewValue.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            // A full phrase of 24 or more words fills the grid from its first cell, whichever cell
            // received it. Any words past the 24th are ignored.
            if (words.Length >= 24)
            {
                for (int i = 0; i < 24; i++)
                {
                    Fields[i].SetValueImmutable(words[i]);
                }
                // items holds the same words here, so the edited field gets its own one.
                args.Item.Override(items[args.Item.Index]);
                return;
            }

            // Fewer words spill forward, one into each following cell, and any beyond the last
            // cell are dropped. For example, "a b c" typed into index 22 puts "b" into 23, stops
            // at 24 and drops "c".
            for (int i = 1; i < items.Length; i++)
            {
                if (args.Item.Index + i == 24)
                {
                    // Item is last in List and more items where pasted
                    break;
                }

                if (args.Item.Index + i < 24)
                {
                    Fields[args.Item.Index + i].SetValueImmutable(items[i]);
                }
            }
            // The edited cell keeps only the first word; for ordinary single-word typing, that is
            // the whole input.
            args.Item.Override(items[0]);
        }

        private void OnChangePost(object sender, EventArgs args)
        {

        }
        private static string[] ParseInput(string? value)
        {
            // Trims the ends and collapses runs of spaces to one, so no entry is empty unless the
            // whole input is.
            value = value.Trim();
            while (value.IndexOf("  ") != -1)
            {
                value = value.Replace("  ", " ");
            }
            return value.Split(' ');
        }

        /// <summary>
        /// Returns one word per cell in grid order, so always 24 of them, and error is always set
        /// to null.
        /// </summary>
        public Bip39RecoveryWord[] GetMnemonic(out string? error)
        {
            List<Bip39RecoveryWord> words = new List<Bip39RecoveryWord>();
            foreach (var field in Fields)
            {
                words.Add(field.ToRecoveryWord(Language));
            }
            error = null;
            return words.ToArray();
        }
    }
}
