/*
 * Implements a recovery unlock whose key is built from the answers to a list of security
 * questions. Answers pass through a setter that trims leading whitespace, lowercases, and drops
 * any character that is not a lowercase letter, digit or space, so small typing differences give
 * the same key. Validate collects messages for the questions, answers, confirmations and duplicate
 * question texts. GetKey refuses to build a key while any answer check fails. Only the question
 * texts and the type are data members; Format wipes the in-memory answers, and Clone copies the
 * questions one by one into the cloned unlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Renbelia.Allatec.Vault.Data.State.Recovery
{
    [DataContract]
    public class QuestionnaireRecovery : VaultItemUnlock
    {
        /// <summary>
        /// Serialized list whose order sets the numbering in validation messages and the order of
        /// answers in the key.
        /// </summary>
        [DataMember]
        public List<QuestionnaireQuestion> Questions = new List<QuestionnaireQuestion>();

        public override string DisplayName { get; } = "Questionnaire";
        public override string DisplayIcon { get; } = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M2 17h2v.5H3v1h1v.5H2v1h3v-4H2v1zm1-9h1V4H2v1h1v3zm-1 3h1.8L2 13.1v.9h3v-1H3.2L5 10.9V10H2v1zm5-6v2h14V5H7zm0 14h14v-2H7v2zm0-6h14v-2H7v2z\"/>";


        [DataMember]
        public override VaultItemUnlockType Type { get; set; } = VaultItemUnlockType.questionnaire;

        /// <summary>
        /// Lazily yields messages. With answers_only only the answer checks run, which is what
        /// GetKey relies on. When answers_only is true and the list is empty, the else branch runs
        /// over nothing and yields no message.
        /// </summary>
        public IEnumerable<string> Validate(bool answers_only = false)
        {
            if (!Questions.Any() && !answers_only)
            {
                yield return "No questions submitted.";
            }
            else
            {
                // 1-based position of the current question, used in the messages and compared with
                // j below.
                int i = 0;
                foreach (QuestionnaireQuestion question in Questions)
                {
                    i++;

                    // Validate Question
                    if (!answers_only)
                    {
                        foreach (string error in question.ValidateQuestion())
                        {
                            yield return $"Question #{i} is invalid: {error}";
                        }
                    }

                    // Validate Answer
                    foreach (string error in question.ValidateAnswer())
                    {
                        yield return $"Answer #{i} is invalid: {error}";
                    }

                    // Validate Answer Confirmation
                    if (!answers_only)
                    {
                        foreach (string error in question.ValidateConfirmAnswer())
                        {
                            yield return $"Answer confirmation #{i} is invalid: {error}";
                        }
                    }

                    // Validate for duplicates
                    if (!answers_only)
                    {
                        // The count includes the question itself, so a duplicate is reported only
                        // once a second match with the same text is found, and only for a later
                        // question, so each pair is reported once.
                        int found = 0;
                        int j = 0;
                        foreach (QuestionnaireQuestion q in Questions)
                        {
                            j++;
                            if (q.Question == question.Question)
                            {
                                found++;
                                
                                // Worked example for identical texts at #1, #2 and #3: i=1 reports
                                // (1,2) and (1,3), i=2 reports (2,3), and i=3 reports nothing.
                                if (found > 1 && j > i)
                                {
                                    yield return $"Duplicate questions are not allowed: #{i} and #{j}.";
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Goes through the setters, which store null for null. Unlike Sanitize, it leaves
        /// ManualEdit untouched.
        /// </summary>
        public void ClearAnswers()
        {
            foreach (QuestionnaireQuestion q in Questions)
            {
                q.Answer = null;
                q.ConfirmAnswer = null;
            }
        }

        /// <summary>
        /// Returns null when any answer check fails. Otherwise it appends each answer followed by
        /// an underscore, in list order, so answers "blue" and "rex" give "blue_rex_"; reordering
        /// the questions changes the key.
        /// </summary>
        public override string? GetKey()
        {
            if (Validate(true).ToList().Any())
            {
                return null;
            }

            StringBuilder key = new StringBuilder();
            foreach (QuestionnaireQuestion q in Questions)
            {
                key.Append(q.Answer);
                key.Append('_');
            }

            return key.ToString();
        }

        /// <summary>
        /// Clears every answer, confirmation and ManualEdit flag before marking the unlock
        /// formatted.
        /// </summary>
        public override void Format()
        {
            Sanitize();

            IsFormatted = true;
        }

        private void Sanitize()
        {
            foreach (QuestionnaireQuestion question in Questions)
            {
                question.Sanitize();
            }
        }

        /// <summary>
        /// Relies on the base clone for shared members, then appends a copy of each question to the
        /// clone's Questions list.
        /// </summary>
        public override VaultItemUnlock Clone()
        {
            QuestionnaireRecovery clone = (QuestionnaireRecovery)base.Clone();

            foreach (QuestionnaireQuestion question in Questions)
            {
                clone.Questions.Add(question.Clone());
            }

            return clone;
        }
    }

    [DataContract]
    public class QuestionnaireQuestion : ICloneable
    {
        private const int MINIMUM_ANSWER_LENGTH = 3;

        private string answer_backing;
        private string confirm_answer_backing;


        /// <summary>
        /// Reset by Sanitize and not copied by Clone, so a cloned question starts with false.
        /// </summary>
        public bool ManualEdit { get; set; } = false;

        [DataMember]
        public string Question { get; set; }

        /// <summary>
        /// Every assignment passes through FormatAnswer, so the stored value is already lowercased
        /// and filtered. Sanitize writes the backing fields directly and bypasses that step.
        /// </summary>
        public string Answer { get { return answer_backing; } set { answer_backing = FormatAnswer(value); } } // REMEMBER: This dosnt automatically call any backing events!
        public string ConfirmAnswer { get { return confirm_answer_backing; } set { confirm_answer_backing = FormatAnswer(value); } }


        public void Sanitize()
        {
            ManualEdit = false;
            answer_backing = null;
            confirm_answer_backing = null;
        }

        public IEnumerable<string> ValidateQuestion()
        {
            if (string.IsNullOrWhiteSpace(Question))
            {
                yield return "No question given.";
            }
        }

        /// <summary>
        /// With confirm true, the same checks apply to ConfirmAnswer. An empty or whitespace value
        /// yields one message and stops. A too-short value still goes on to the per-character
        /// check, so several messages can appear.
        /// </summary>
        public IEnumerable<string> ValidateAnswer(bool confirm = false)
        {
            // Check for emptyness
            if (string.IsNullOrWhiteSpace(confirm ? ConfirmAnswer : Answer))
            {
                yield return "Answer is empty.";
                yield break;
            }

            if ((confirm ? ConfirmAnswer : Answer).Length < MINIMUM_ANSWER_LENGTH)
            {
                yield return $"Minimum answer length is {MINIMUM_ANSWER_LENGTH} characters.";
            }

            for (int i = 0; i < (confirm ? ConfirmAnswer : Answer).Length; i++)
            {
                // Check allowed characters
                char c = (confirm ? ConfirmAnswer : Answer)[i];
                if (!CharIsAllowed(c))
                {
                    yield return $"The character '{c}' is not allowed.";
                }
            }
        }

        /// <summary>
        /// The mismatch is reported before the confirmation's own checks, so an empty confirmation
        /// against a filled answer yields both "Given answers do not match." and "Answer is empty."
        /// </summary>
        public IEnumerable<string> ValidateConfirmAnswer()
        {
            if (Answer != ConfirmAnswer)
            {
                yield return "Given answers do not match.";
            }

            foreach (string error in ValidateAnswer(true))
            {
                yield return error;
            }
        }

        /// <summary>
        /// Null or whitespace input becomes null. Otherwise leading whitespace is trimmed, the text
        /// is lowercased with the current culture, and disallowed characters are dropped, while
        /// trailing spaces stay. Example: "  Blue Cat!" becomes "blue cat".
        /// </summary>
        private static string FormatAnswer(string answer)
        {
            if (string.IsNullOrWhiteSpace(answer))
            {
                return null;
            }

            StringBuilder formatted = new StringBuilder();
            string trimmed_answer = answer.TrimStart().ToLower();
            for (int i = 0; i < trimmed_answer.Length; i++)
            {
                char c = trimmed_answer[i];
                if (CharIsAllowed(c))
                {
                    formatted.Append(c);
                }
            }

            return formatted.ToString();
        }

        /// <summary>
        /// Parsed as (letter and lowercase) or number or space, so an uppercase letter or
        /// punctuation fails.
        /// </summary>
        private static bool CharIsAllowed(char c)
        {
            return char.IsLetter(c) && char.IsLower(c) || char.IsNumber(c) || c == ' ';
        }

        // ICloneable, but we also want a typed clone method
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// The answers are reassigned through the setters, which leave an already formatted value
        /// unchanged.
        /// </summary>
        public QuestionnaireQuestion Clone()
        {
            return new QuestionnaireQuestion()
            {
                Question = this.Question,
                Answer = this.Answer,
                ConfirmAnswer = this.ConfirmAnswer
            };
        }
    }
}
