/*
 * Writes and reads a conversation marker, <<CTCONV:payload>>, carried inside a mail body. The
 * payload is either a normalized mailbox address and an ID joined by '|', or the ID alone. Embed
 * resolves the mailbox through GetMailboxSmtpAddress and builds the text with FormatMarker. It
 * then checks the body with TryExtractForMailbox and ContainsMarkerForMailbox, and only then
 * appends a hidden HTML block or a plain-text line and saves. TryExtract reads both bodies and
 * hands them to TryExtractForMailbox, which gathers distinct markers through CollectMatches and
 * ParseMarkerPayload and picks one for the mailbox.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace LandaTro.helpers
{
    /// <summary>
    /// Outlook conversation IDs are mailbox-scoped. CRM matching must use mailbox + ConversationID,
    /// e.g. <c>user@example.com|ABC123==</c> inside <c>&lt;&lt;CTCONV:...&gt;&gt;</c>.
    /// </summary>
    public static class ConversationIdBodyMarker
    {
        /// <summary>
        /// MarkerRegex spells out the same prefix and suffix literally. A change here must be
        /// repeated there, or written markers will stop being found.
        /// </summary>
        public const string MarkerPrefix = "<<CTCONV:";
        public const string MarkerSuffix = ">>";
        public const char MailboxSeparator = '|';

        /// <summary>
        /// Group 1 takes everything between the prefix and the first '&gt;', so a payload cannot
        /// contain '&gt;'. IgnoreCase also accepts a lower-case prefix. For example,
        /// '&lt;&lt;CTCONV:mbx|X1&gt;&gt;' gives group 1 'mbx|X1'.
        /// </summary>
        private static readonly Regex MarkerRegex = new Regex(
            "<<CTCONV:([^>]+)>>",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static string NormalizeEmail(string email)
        {
            // Whitespace-only input becomes null rather than an empty string. Otherwise the value
            // is trimmed and lower-cased, so ' User@X ' becomes 'user@x'.
            if (string.IsNullOrWhiteSpace(email))
            {
                return null;
            }

            return email.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Builds marker text. When <paramref name="mailboxEmail"/> is set:
        /// <c>&lt;&lt;CTCONV:user@example.com|AAMk...==&gt;&gt;</c>
        /// </summary>
        public static string FormatMarker(string mailboxEmail, string conversationId)
        {
            if (string.IsNullOrEmpty(conversationId))
            {
                return null;
            }

            var normalizedMailbox = NormalizeEmail(mailboxEmail);
            // Mailbox ' User@X ' and ID 'AB=' give '<<CTCONV:user@x|AB=>>'. With no mailbox the
            // result is '<<CTCONV:AB=>>'.
            var payload = string.IsNullOrEmpty(normalizedMailbox)
                ? conversationId.Trim()
                : normalizedMailbox + MailboxSeparator + conversationId.Trim();

            return MarkerPrefix + payload + MarkerSuffix;
        }

        public static OutlookConversationContext ParseMarkerPayload(string payload)
        {
            if (string.IsNullOrWhiteSpace(payload))
            {
                return null;
            }

            var trimmed = payload.Trim();
            // Splits at the first '|', so any later '|' stays in the ID. A separator at index 0
            // fails the test, so '|AB' is kept whole as ID '|AB' with no mailbox. 'm|' yields an
            // empty ID, which CollectMatches discards.
            var separatorIndex = trimmed.IndexOf(MailboxSeparator);
            if (separatorIndex > 0)
            {
                return new OutlookConversationContext
                {
                    MailboxEmail = NormalizeEmail(trimmed.Substring(0, separatorIndex)),
                    ConversationId = trimmed.Substring(separatorIndex + 1).Trim()
                };
            }

            return new OutlookConversationContext
            {
                ConversationId = trimmed,
                MailboxEmail = null
            };
        }

        /// <summary>
        /// Resolves the SMTP address for the mailbox/account sending this message.
        /// </summary>
        public static string GetMailboxSmtpAddress(Outlook.Application application, Outlook.MailItem mailItem)
        {
            // Without the Application no lookup is tried, even if the item has its own account.
            if (application == null)
            {
                return null;
            }

            try
            {
                // First choice: the account an unsent item will send from; sent items skip this
                // step. Each step swallows its own COM errors and falls through to the next.
                if (mailItem != null && !mailItem.Sent &&
                    mailItem.SendUsingAccount != null &&
                    !string.IsNullOrEmpty(mailItem.SendUsingAccount.SmtpAddress))
                {
                    return NormalizeEmail(mailItem.SendUsingAccount.SmtpAddress);
                }
            }
            catch
            {
            }

            try
            {
                // Second choice: the signed-in Exchange user's primary SMTP address.
                // GetExchangeUser returns null for non-Exchange entries, which moves on to the
                // account scan.
                var exchangeUser = application.Session.CurrentUser.AddressEntry.GetExchangeUser();
                if (exchangeUser != null && !string.IsNullOrEmpty(exchangeUser.PrimarySmtpAddress))
                {
                    return NormalizeEmail(exchangeUser.PrimarySmtpAddress);
                }
            }
            catch
            {
            }

            try
            {
                // Last choice: the first account, in session order, that has an SMTP address.
                foreach (Outlook.Account account in application.Session.Accounts)
                {
                    if (!string.IsNullOrEmpty(account.SmtpAddress))
                    {
                        return NormalizeEmail(account.SmtpAddress);
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        public static OutlookConversationContext TryExtract(Outlook.MailItem mailItem, Outlook.Application application)
        {
            if (mailItem == null)
            {
                return null;
            }

            // The mailbox is resolved before the bodies are read. An item that is not in HTML
            // format leaves htmlBody null, so only the plain body is searched.
            var mailboxEmail = GetMailboxSmtpAddress(application, mailItem);
            string htmlBody = null;
            string plainBody = null;

            try
            {
                if (mailItem.BodyFormat == Outlook.OlBodyFormat.olFormatHTML)
                {
                    htmlBody = mailItem.HTMLBody;
                }
            }
            catch
            {
            }

            try
            {
                plainBody = mailItem.Body;
            }
            catch
            {
            }

            return TryExtractForMailbox(htmlBody, plainBody, mailboxEmail);
        }

        /// <summary>
        /// Extracts conversation context. When <paramref name="mailboxEmail"/> is provided,
        /// prefers a marker for that mailbox; otherwise returns the first marker found.
        /// </summary>
        public static OutlookConversationContext TryExtractForMailbox(string htmlBody, string plainBody, string mailboxEmail)
        {
            var normalizedMailbox = NormalizeEmail(mailboxEmail);
            var matches = new List<OutlookConversationContext>();

            // The HTML body is scanned first, so its matches win over the plain body when both
            // hold the same marker. Decoding finds the HTML-encoded marker as well as a raw one.
            CollectMatches(WebUtility.HtmlDecode(htmlBody), matches);
            CollectMatches(plainBody, matches);

            if (matches.Count == 0)
            {
                return null;
            }

            // First choice is a marker tagged with this exact mailbox. Failing that, the first
            // untagged marker is returned as a new context carrying the caller's mailbox. Markers
            // tagged with another mailbox are never returned. For example, markers 'a|X' and 'Y'
            // give {Y, b} for mailbox b, {X, a} for mailbox a, and {Y, null} with no mailbox.
            if (!string.IsNullOrEmpty(normalizedMailbox))
            {
                foreach (var match in matches)
                {
                    if (!string.IsNullOrEmpty(match.MailboxEmail) &&
                        string.Equals(match.MailboxEmail, normalizedMailbox, StringComparison.OrdinalIgnoreCase))
                    {
                        return match;
                    }
                }
            }

            foreach (var match in matches)
            {
                if (string.IsNullOrEmpty(match.MailboxEmail))
                {
                    return new OutlookConversationContext
                    {
                        ConversationId = match.ConversationId,
                        MailboxEmail = normalizedMailbox
                    };
                }
            }

            // Reached when no marker matches the mailbox and every marker carries a mailbox.
            return null;
        }

        /// <summary>
        /// Appends each new marker in text order. It skips payloads with an empty ID and any
        /// ID-plus-mailbox pair already in the list, compared case-insensitively by a linear scan.
        /// </summary>
        private static void CollectMatches(string text, List<OutlookConversationContext> matches)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            foreach (Match match in MarkerRegex.Matches(text))
            {
                var parsed = ParseMarkerPayload(match.Groups[1].Value);
                if (parsed == null || string.IsNullOrEmpty(parsed.ConversationId))
                {
                    continue;
                }

                var duplicate = false;
                foreach (var existing in matches)
                {
                    if (string.Equals(existing.ConversationId, parsed.ConversationId, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(existing.MailboxEmail, parsed.MailboxEmail, StringComparison.OrdinalIgnoreCase))
                    {
                        duplicate = true;
                        break;
                    }
                }

                if (!duplicate)
                {
                    matches.Add(parsed);
                }
            }
        }

        /// <summary>
        /// True when the body already has a marker for this mailbox (or any marker if mailbox is unknown).
        /// </summary>
        public static bool ContainsMarkerForMailbox(string text, string mailboxEmail)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            var normalizedMailbox = NormalizeEmail(mailboxEmail);
            foreach (Match match in MarkerRegex.Matches(text))
            {
                var parsed = ParseMarkerPayload(match.Groups[1].Value);
                if (parsed == null)
                {
                    continue;
                }

                // Checks only the mailbox, not the ID. When the mailbox is unknown any marker
                // counts, and an untagged marker counts for every mailbox. A whitespace-only
                // payload parses to null and is skipped.
                if (string.IsNullOrEmpty(normalizedMailbox) || string.IsNullOrEmpty(parsed.MailboxEmail))
                {
                    return true;
                }

                if (string.Equals(parsed.MailboxEmail, normalizedMailbox, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends an invisible marker for this mailbox when the message doesn't already carry one.
        /// Existing markers from other mailboxes are left intact (safe for shared/delegate mailboxes).
        /// </summary>
        public static bool Embed(Outlook.Application application, Outlook.MailItem mailItem, string conversationId)
        {
            // Resolves the mailbox and delegates. A null Application gives a null mailbox, which
            // FormatMarker writes as an untagged marker.
            if (mailItem == null || string.IsNullOrEmpty(conversationId))
            {
                return false;
            }

            var mailboxEmail = GetMailboxSmtpAddress(application, mailItem);
            return Embed(mailItem, mailboxEmail, conversationId);
        }

        public static bool Embed(Outlook.MailItem mailItem, string mailboxEmail, string conversationId)
        {
            if (mailItem == null || string.IsNullOrEmpty(conversationId))
            {
                return false;
            }

            var markerText = FormatMarker(mailboxEmail, conversationId);
            if (string.IsNullOrEmpty(markerText))
            {
                return false;
            }

            try
            {
                // Returns false when the same ID, trimmed and compared case-insensitively, is
                // already present for this mailbox. An untagged marker with that ID also counts,
                // because TryExtractForMailbox stamps it with the caller's mailbox.
                var existing = TryExtractForMailbox(
                    mailItem.BodyFormat == Outlook.OlBodyFormat.olFormatHTML ? mailItem.HTMLBody : null,
                    mailItem.Body,
                    mailboxEmail);

                if (existing != null &&
                    string.Equals(existing.ConversationId, conversationId.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    if (string.IsNullOrEmpty(mailboxEmail) ||
                        string.Equals(existing.MailboxEmail, NormalizeEmail(mailboxEmail), StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }

                if (mailItem.BodyFormat == Outlook.OlBodyFormat.olFormatHTML)
                {
                    var htmlBody = mailItem.HTMLBody ?? string.Empty;
                    // This second guard ignores the ID. Any marker for this mailbox, or any
                    // untagged marker, stops the write, so a marker with a different ID for the
                    // same mailbox is left in place and false is returned.
                    if (ContainsMarkerForMailbox(WebUtility.HtmlDecode(htmlBody), mailboxEmail))
                    {
                        return false;
                    }

                    // Hidden through several CSS rules plus aria-hidden, so the marker stays out
                    // of sight in clients that ignore some of them. HTML-encoded, so no parser
                    // takes it for a tag and strips it.
                    var hiddenBlock = "<div style=\"display:none!important;font-size:0;line-height:0;max-height:0;overflow:hidden\" aria-hidden=\"true\">" +
                                      WebUtility.HtmlEncode(markerText) +
                                      "</div>";

                    // Regex.Replace changes every '</body>' it finds, case-insensitively, so the
                    // hidden block goes before each one. With no '</body>', the block goes at the
                    // very end.
                    if (htmlBody.IndexOf("</body>", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        mailItem.HTMLBody = Regex.Replace(
                            htmlBody,
                            Regex.Escape("</body>"),
                            hiddenBlock + "</body>",
                            RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        mailItem.HTMLBody = htmlBody + hiddenBlock;
                    }
                }
                else
                {
                    var body = mailItem.Body ?? string.Empty;
                    if (ContainsMarkerForMailbox(body, mailboxEmail))
                    {
                        return false;
                    }

                    // A plain-text body cannot hide text, so the raw marker shows on its own new
                    // line.
                    mailItem.Body = body + Environment.NewLine + markerText;
                }

                // Saving happens only after a body was changed, so true means the marker was
                // written and saved. Any exception on the way returns false.
                mailItem.Save();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Plain holder returned by the parse and extract methods. MailboxEmail is null for an untagged
    /// marker read with no known mailbox.
    /// </summary>
    public class OutlookConversationContext
    {
        public string ConversationId { get; set; }
        public string MailboxEmail { get; set; }
    }
}
