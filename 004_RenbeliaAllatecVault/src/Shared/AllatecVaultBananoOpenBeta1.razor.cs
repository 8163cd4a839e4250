/*
 * Renders a fixed HTML terms document as the entire output of a Blazor component. The markup is
 * one compile-time constant string, and the render override passes it unchanged to the render tree
 * builder as a single raw markup frame. The output therefore depends only on that string, not on
 * parameters, fields or lifecycle state. The component also declares a required integer parameter
 * and two date-time strings that are captured when an instance is constructed. Text here is dark
 * grey (#333333) with a black container colour, while the sibling terms component uses the same
 * structure with white text.
 */
using System;
using System.Collections.Generic;

using System.Linq;


using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renbelia.Allatec.Vault.Shared;

/// <summary>
/// A ComponentBase subclass whose only override is BuildRenderTree. Razor markup can place it by
/// its class name, and its output is built entirely in C# by that override. It keeps
/// ComponentBase's default lifecycle: parameters are assigned first, then a render is scheduled,
/// and further renders follow whenever the base class decides one is due.
/// </summary>
public class AllatecVaultBananoOpenBeta1 : ComponentBase
{
    /// <summary>
    /// A C# raw string literal. Everything between the triple quotes is taken verbatim, so the
    /// markup's double and single quotes need no escaping. The closing quotes sit at column zero,
    /// so no leading whitespace is trimmed from any line. Being const, the string is fixed at
    /// compile time and shared by every instance. The text cross-references its own numbered
    /// clauses: the term clause lists which later clauses survive termination. Inserting, removing
    /// or renumbering a clause therefore means updating those numbers by hand, because nothing in
    /// code ties them together.
    /// </summary>
    private const string TermsMarkup = """
<html xmlns:v="urn:schemas-microsoft-com:vml" xmlns:o="urn:schemas-microsoft-com:office:office" xmlns:w="urn:schemas-microsoft-com:office:word" xmlns:m="http://schemas.microsoft.com/office/2004/12/omml" xmlns="http://www.w3.org/TR/REC-html40"><head><meta http-equiv="Content-Type" content="text/html; charset=windows-1252">
    <meta name="ProgId" content="Word.Document">
    <meta name="Generator" content="Microsoft Word 15">
    <meta name="Originator" content="Microsoft Word 15">
    <link rel="File-List" href="WEB-Allatec-Vault-Non-Disclosure-Agreement_files/filelist.xml">
    <title>Software Beta Tester Non-Disclosure Agreement</title>
    <link rel="themeData" href="WEB-Allatec-Vault-Non-Disclosure-Agreement_files/themedata.thmx">
    <link rel="colorSchemeMapping" href="WEB-Allatec-Vault-Non-Disclosure-Agreement_files/colorschememapping.xml">
<style>
    .doc {
        font-size:10.5pt;
        font-family:"Arial",sans-serif;
        color:#333333;
    }
    .line {
        margin-bottom:13.5pt;
        line-height:15.0pt;
        font-size: 10.5pt;
        font-family: "Arial",sans-serif;
        color: #333333;
    }
</style></head>
<body lang="EN-US" link="#0563C1" vlink="#954F72" style='word-wrap:break-word;'><div style="color:#000000"><p class="MsoNormal" align="center" style='margin-bottom:7.5pt;text-align:center;'><b><span style='font-size:16.0pt;font-family:"Arial",sans-serif;color:#3B3B3B'>
                    ALLATEC VAULT BETA TERMS OF USE
                    <o:p></o:p></span></b></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt; text-align: center; font-family:"Arial",sans-serif; color:#333333;font-size: 16px;'><b>Effective Date: September 3rd, 2022</b>
                <br></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                These Terms of Service (the "Agreement" or "Terms") govern how you ("Tester") may use this software application and its versions, known collectively as Allatec Vault ("Software") as created by Renbelia Cryptography, Inc. ("Company", "we", "us", or "our").
                Software includes Allatec Vault Desktop, Allatec Vault: Banano Edition, and all versions of these applications.<br>
                <br>
                By attempting to download, install, and/or use Software, you are agreeing to the Terms. The Terms are a binding agreement between you and Renbelia Cryptography, Inc.<br>
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>1. Company’s Obligations</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class='line'><span class='doc'>
                Company shall provide Tester with a copy of
                Software and any necessary documentation and instruct Tester on how to use it
                and what test data is desired by Company.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>2. Tester’s Obligations</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class='line'><span class='doc'>
                Tester shall test Software under normally
                expected operating conditions in Tester’s environment during the test period.
                Tester shall gather and report test data as agreed upon with Company.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>3. Software a Trade Secret</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt; '><span class='doc'>
                The software is proprietary and a valuable
                trade secret of the Company. It is entrusted to Tester only for the purpose set
                forth in this Agreement. Tester will not, without Company’s prior written consent:
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt; margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (a) copy any portion of Software or documentation, except to the
                extent necessary to perform beta testing; or
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt; margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (b) reverse engineer, decompile or disassemble Software or any
                portion of it.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>4. Security Precautions</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                Tester shall take reasonable security
                precautions to prevent Software from being distributed to or used by unauthorized individuals
                whether stored on Tester’s hard drive or on physical copies such as CD-ROMS,
                diskettes or other media.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>5. Term of Agreement</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class='line'><span class='doc'>
                The test period shall last from September 3rd,
                2022 until November 29th, 2022. This Agreement shall terminate at the end of
                the test period or when Company asks Tester to return Software, whichever
                occurs first. The restrictions and obligations contained in Clauses 4, 7, 8, 9
                and 10 shall survive the expiration, termination or cancellation of this
                Agreement, and shall continue to bind Tester, its successors, heirs and
                assigns.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>6. Return of Software and Materials</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class='line'><span class='doc'>
                Upon the conclusion of the testing period or
                at Company’s request, Tester shall within 10 days delete all portions of
                Software from computer memory.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>7. Disclaimer of Warranty</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt; '><span class='doc'>
                Software is a test product and its accuracy
                and reliability are not guaranteed. Tester shall not rely exclusively on
                Software for any reason. Tester waives any and all claims Tester may have
                against Company arising out of the performance or nonperformance of Software.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt; '><span class='doc'>
                SOFTWARE IS PROVIDED AS IS, AND COMPANY
                DISCLAIMS ANY AND ALL REPRESENTATIONS OR WARRANTIES OF ANY KIND, WHETHER EXPRESS
                OR IMPLIED, WITH RESPECT TO IT, INCLUDING ANY IMPLIED WARRANTIES OF
                MERCHANTABILITY OR FITNESS FOR A PARTICULAR PURPOSE.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>8. Limitation of Liability</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                Company shall not be responsible for any loss
                or damage to Tester or any third parties caused by Software. COMPANY SHALL NOT
                BE LIABLE FOR ANY DIRECT, INDIRECT, SPECIAL, INCIDENTAL OR CONSEQUENTIAL
                DAMAGE, WHETHER BASED ON CONTRACT OR TORT OR ANY OTHER LEGAL THEORY, ARISING
                OUT OF ANY USE OF SOFTWARE OR ANY PERFORMANCE OF THIS AGREEMENT.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>9. No Rights Granted</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                This Agreement does not constitute a grant or
                an intention or commitment to grant any right, title or interest in Software or
                Company’s trade secrets to Tester. Tester may not sell or transfer any portion
                of Software to any third party or use Software in any manner to produce, market
                or support its own products. Tester shall not identify Software as coming from
                any source other than Company.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>10. No Assignments</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                This Agreement is personal to Tester. Tester
                shall not assign or otherwise transfer any rights or obligations under this
                Agreement.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>11. General Provisions</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (a) Relationships: Nothing contained in this Agreement shall be
                deemed to constitute either party a partner, joint venturer or employee of the
                other party for any purpose.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (b) Severability: If a court finds any provision of this
                Agreement invalid or unenforceable, the remainder of this Agreement shall be
                interpreted so as to best to effect the intent of the parties.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (c) Integration: This Agreement expresses the complete
                understanding of the parties with respect to the subject matter and supersedes
                all prior proposals, agreements, representations, and understandings. This
                Agreement may not be amended except in a writing signed by both parties.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (d) Waiver: The failure to exercise any right provided in this
                Agreement shall not be a waiver of prior or subsequent rights.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (e) Attorney Fees and Expenses: In a dispute arising out of or
                related to this Agreement, the prevailing party shall have the right to collect
                from the other party its reasonable attorney fees and costs and necessary
                expenditures.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (f) Governing Law: This Agreement shall be governed in
                accordance with the laws of the State of Michigan.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (g) Jurisdiction: The <span class="GramE">parties</span> consent
                to the exclusive jurisdiction and venue of the federal and state courts located
                in Washtenaw County, Michigan, USA in any action arising out of or relating to
                this Agreement. The parties waive any other venue to which either party might
                be entitled by domicile or otherwise.
                <o:p></o:p></span></p>
        <br>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>Contact Information</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                You agree that we may communicate with you using any contact information you have provided us (e.g., email, phone number, mobile number, physical address). You may opt out of some of those communications.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                You can contact us using the Contact Us page at <a href="https://www.keyapp.example/contactus"><span style="color: #3030F1">https://www.keyapp.example/contactus</span></a> or by using the following:
            </span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                Application Support: <a href="mailto:support@keyapp.example"><span style="color: #3030F1">support@keyapp.example</span></a><br>
                Business Inquiries and Legal Matters: <a href="mailto:support@corpsite.example"><span style="color: #3030F1">support@corpsite.example</span></a><br>
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>Privacy Policy</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                Our Privacy Policy can be found here: <a href="https://www.keyapp.example/privacypolicy"><span style="color: #3030F1">https://www.keyapp.example/privacypolicy</span></a><br>
                <o:p></o:p></span></p></div></body></html>
""";

    /// <summary>
    /// Local wall-clock time, formatted when the field initializer runs. That happens once per
    /// instance at construction, not on each render, so the value stays fixed for the life of the
    /// instance. In the pattern, yyyy is the four-digit year and MM and dd the zero-padded month
    /// and day. hh is the 12-hour clock with a leading zero, and tt appends the current culture's
    /// AM or PM designator. The slash and colon are the culture's date and time separators rather
    /// than literal characters, and only the @ and the spaces are copied as written.
    /// </summary>
    private string current_datetime = DateTime.Now.ToString("yyyy/MM/dd @ hh:mm:ss tt");
    /// <summary>
    /// Uses the same one-time capture as the field above, but date only. dddd is the full weekday
    /// name and MMM the abbreviated month name, both localized by the current culture. dd is the
    /// zero-padded day and yyyy the four-digit year, and the comma and spaces are literal. The two
    /// fields read DateTime.Now separately, so their instants can differ by a tiny interval.
    /// </summary>
    private string current_date = DateTime.Now.ToString("dddd, MMM dd, yyyy");

    /// <summary>
    /// Parameter lets a parent set this property through an attribute of the same name.
    /// EditorRequired only makes the Razor compiler and tooling warn when a parent leaves it out;
    /// nothing enforces it at runtime, so an omitted value leaves the int at its default of zero.
    /// Nothing in the class checks the range, so negative values are accepted as given. Because int
    /// is an immutable primitive, Blazor's change detection can skip re-rendering this component
    /// when a parent re-renders and passes an equal value.
    /// </summary>
    [Parameter, EditorRequired]
    public int Version { get; set; }

    /// <summary>
    /// Overriding BuildRenderTree supplies the whole output; the base implementation adds no
    /// frames. The renderer calls it on the first render after parameters are assigned and again on
    /// each render ComponentBase schedules later. Every call builds the same single frame, because
    /// it reads nothing that can change.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // AddMarkupContent inserts the string as raw HTML rather than HTML-encoded text, which is
        // what lets the tags, inline styles and links take effect. Anything placed in the constant
        // reaches the page unescaped. Sequence 0 labels the only frame for diffing; since both
        // frame and content are constant, later renders find nothing to update. The embedded style
        // element becomes an ordinary page element, so its .doc and .line rules apply
        // document-wide, not only inside this component. Paragraphs classed MsoNormal have no rule
        // in that block and take their look from their inline style attributes.
        builder.AddMarkupContent(0, TermsMarkup);
    }
}
