/*
 * Renders a second fixed terms document using the same pattern as the sibling component: one const
 * HTML string handed unchanged to the render tree builder as a single raw markup frame. Every text
 * colour in this markup is white (#FFFFFF), and no background colour is set anywhere in it. The
 * text is readable only when the surrounding page supplies a dark background. The style block
 * reuses the .doc and .line class names with different colours, so when both components are on one
 * page the rules that come later in the document apply to both.
 */
using System;
using System.Collections.Generic;

using System.Linq;


using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renbelia.Allatec.Vault.Shared;

/// <summary>
/// Has the same shape as the sibling component: a ComponentBase subclass whose only override is
/// BuildRenderTree. It is placed in Razor markup by its class name, and parents are expected to
/// pass an integer Version attribute to avoid the tooling warning.
/// </summary>
public class AllatecVaultBananoPublicRelease1 : ComponentBase
{
    /// <summary>
    /// A raw string literal with its closing quotes at column zero, so every line is kept exactly
    /// as written, quotes included. Each clause is a heading paragraph followed by one or more body
    /// paragraphs, with paired br tags giving blank lines inside a single span. Clauses can be
    /// reordered by moving those paragraph groups together. No clause here refers to another by
    /// number, so renumbering only requires editing the headings.
    /// </summary>
    private const string TermsMarkup = """
<html xmlns:v="urn:schemas-microsoft-com:vml" xmlns:o="urn:schemas-microsoft-com:office:office" xmlns:w="urn:schemas-microsoft-com:office:word" xmlns:m="http://schemas.microsoft.com/office/2004/12/omml" xmlns="http://www.w3.org/TR/REC-html40"><head><meta http-equiv="Content-Type" content="text/html; charset=windows-1252">
    <meta name="ProgId" content="Word.Document">
    <meta name="Generator" content="Microsoft Word 15">
    <meta name="Originator" content="Microsoft Word 15">
    <link rel="File-List" href="WEB-Allatec-Vault-Non-Disclosure-Agreement_files/filelist.xml">
    <title>Allatec Vault - Terms of Use</title>
    <link rel="themeData" href="WEB-Allatec-Vault-Non-Disclosure-Agreement_files/themedata.thmx">
    <link rel="colorSchemeMapping" href="WEB-Allatec-Vault-Non-Disclosure-Agreement_files/colorschememapping.xml">
<style>
    .doc {
        font-size:10.5pt;
        font-family:"Arial",sans-serif;
        color:#FFFFFF;
    }
    .line {
        margin-bottom:13.5pt;
        line-height:15.0pt;
        font-size: 10.5pt;
        font-family: "Arial",sans-serif;
        color: #FFFFFF;
    }
</style></head>
<body lang="EN-US" link="#0563C1" vlink="#954F72" style='word-wrap:break-word;'><div style="color:#FFFFFF"><p class="MsoNormal" align="center" style='margin-bottom:7.5pt;text-align:center;'><b><span style='font-size:16.0pt;font-family:"Arial",sans-serif;color:#FFFFFF'>
                    ALLATEC VAULT - TERMS OF USE
                    <o:p></o:p></span></b></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt; text-align: center; font-family:"Arial",sans-serif; color:#FFFFFF;font-size: 16px;'><b>Effective Date: April 1st, 2023</b>
                <br></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                These Terms of Use (the "Agreement" or "Terms") govern how you ("User", "you") may use this software application and its versions, known collectively as Allatec Vault: Banano Edition ("Software", "Allatec Vault") as created by Renbelia Cryptography, Inc. ("Company", "we", "us", or "our").
                Allatec Vault: Banano Edition is a private key manager software designed to generate, encrypt, and manage private keys for the Banano "Block Lettuce" network. <br>
                <br>
                By attempting to download, install, and/or use Software, you are agreeing to the Terms. The Terms are a binding agreement between you and Renbelia Cryptography, Inc.<br>
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>1. Limited License</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class='line'><span class='doc'>
              Company grants User a non-exclusive, non-transferable, and limited license to use Allatec Vault: Banano Edition for personal, non-commercial use. Allatec Vault: Banano Edition is a free software.<br>
              <br>
              User may not distribute Software to third parties, modify Software in any way, or use Software for commercial purposes.<br>
              <br>
              This limited license does not grant User any rights or claims to Software, any other versions of Software, the code for Software, or any intellectual property rights in Software. All intellectual property rights in Software are owned by Company.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>2. Software a Trade Secret</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt; '><span class='doc'>
                Software is proprietary and a valuable trade secret of the Company. It is available to User only for the purpose set forth in this Agreement. User will not, without Company’s prior written consent:
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt; margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (a) copy any portion of Software or documentation; or
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt; margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (b) use Software in any way that infringes upon Company's intellectual property rights; or
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt; margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (c) reverse engineer, decompile or disassemble Software or any portion of it.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>3. Disclaimer of Warranty</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt; '><span class='doc'>
                Software is a demo product and its accuracy and reliability are not guaranteed. Company does not warrant that Software will meet the user's specific needs, requirements, or expectations. User shall not rely exclusively on Software for any reason. User waives any and all claims User may have against Company arising out of the performance or nonperformance of Software.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt; '><span class='doc'>
                SOFTWARE IS PROVIDED AS IS, AND COMPANY DISCLAIMS ANY AND ALL REPRESENTATIONS OR WARRANTIES OF ANY KIND, WHETHER EXPRESS OR IMPLIED, WITH RESPECT TO IT, INCLUDING ANY IMPLIED WARRANTIES OF MERCHANTABILITY OR FITNESS FOR A PARTICULAR PURPOSE.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>4. Limitation of Liability</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                Company shall not be responsible for any loss or damage to User or any third parties caused by Software.<br>
                <br>
                COMPANY SHALL NOT BE LIABLE FOR ANY DIRECT, INDIRECT, SPECIAL, INCIDENTAL OR CONSEQUENTIAL DAMAGE, WHETHER BASED ON CONTRACT OR TORT OR ANY OTHER LEGAL THEORY, ARISING OUT OF ANY USE OF SOFTWARE OR ANY PERFORMANCE OF THIS AGREEMENT.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>5. No Rights Granted</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                These Terms do not constitute a grant or an intention or commitment to grant any right, title or interest in Software or Company’s trade secrets to User. User may not sell or transfer any portion of Software to any third party or use Software in any manner to produce, market or support other products. User shall not identify Software as coming from any source other than Company.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>6. No Assignments</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                These Terms are personal to User. User shall not assign or otherwise transfer any rights or obligations under these Terms.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>7. General Provisions</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (a) Relationships: Nothing contained in this Agreement shall be deemed to constitute either party a partner, joint venturer or employee of the other party for any purpose.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (b) Severability: If a court finds any provision of this Agreement invalid or unenforceable, the remainder of this Agreement shall be interpreted so as to best to effect the intent of the parties.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (c) Integration: This Agreement express the complete understanding of the parties with respect to the subject matter and supersedes all prior proposals, agreements, representations, and understandings. This Agreement may not be amended except in a writing signed by both parties.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (d) Waiver: The failure to exercise any right provided in this Agreement shall not be a waiver of prior or subsequent rights.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (e) Attorney Fees and Expenses: In a dispute arising out of or related to this Agreement, the prevailing party shall have the right to collect from the other party its reasonable attorney fees and costs and necessary expenditures.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (f) Governing Law: This Agreement shall be governed in accordance with the laws of the State of Michigan.
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-top:0in;margin-right:0in;margin-bottom:13.5pt;
            margin-left:.5in;line-height:15.0pt;'><span class='doc'>
                (g) Jurisdiction: The <span class="GramE">parties</span> consent to the exclusive jurisdiction and venue of the federal and state courts located in Washtenaw County, Michigan, USA in any action arising out of or relating to this Agreement. The parties waive any other venue to which either party might be entitled by domicile or otherwise.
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
                Application Support: <a href="mailto:support@keyapp.example"><span style="color: #3030F1">support @keyapp.example</span></a><br>
                Business Inquiries and Legal Matters: <a href="mailto:support@corpsite.example"><span style="color: #3030F1">support @corpsite.example</span></a><br>
                <o:p></o:p></span></p>
        <p class="MsoNormal" style='line-height:15.0pt;'><b><span class='doc'>Privacy Policy</span></b>
            <span class='doc'><o:p></o:p></span></p>
        <p class="MsoNormal" style='margin-bottom:13.5pt;line-height:15.0pt;
            '><span class='doc'>
                The Privacy Policy for Allatec products can be found here: <a href="https://www.keyapp.example/privacypolicy"><span style="color: #3030F1">https://www.keyapp.example/privacypolicy</span></a><br>
                <o:p></o:p></span></p></div></body></html>
""";

    /// <summary>
    /// Captured once at construction from local time, like its twin in the sibling component, and
    /// never refreshed afterwards. The slash and colon in the pattern are culture-specific
    /// separators, not literals. Under a culture whose date separator is a dot, for example, the
    /// date portion comes out with dots, while the @ sign and spaces are copied as written.
    /// </summary>
    private string current_datetime = DateTime.Now.ToString("yyyy/MM/dd @ hh:mm:ss tt");
    /// <summary>
    /// A long-form date string fixed when the instance is created. The weekday and month names come
    /// from the current culture's calendar names, so a non-English culture yields non-English
    /// names, while the day and year stay numeric and zero-padded.
    /// </summary>
    private string current_date = DateTime.Now.ToString("dddd, MMM dd, yyyy");

    /// <summary>
    /// Declared the same way as in the sibling component. The EditorRequired marking produces only
    /// a build-time warning when a parent omits the attribute, so a missing value arrives as zero.
    /// No value is range-checked.
    /// </summary>
    [Parameter, EditorRequired]
    public int Version { get; set; }

    /// <summary>
    /// The whole output comes from this override. ComponentBase calls it for the first render after
    /// parameters are assigned and for any later render it schedules, and each call adds the
    /// identical single frame.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Inserts the markup unescaped, exactly as the sibling does, so tags and inline styles
        // take effect as written. The embedded style element applies across the page rather than
        // only within this component. A constant sequence number with constant content means
        // diffing finds no changes after the first render.
        builder.AddMarkupContent(0, TermsMarkup);
    }
}
