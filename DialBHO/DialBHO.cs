using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace Elderix
{
    //plumbing for BHO
    [ComVisible(true),
        Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectWithSite
    {
        /// <summary>
        /// PreserveSig makes the HRESULT come back as the int return value instead of being turned
        /// into an exception.
        /// </summary>
        [PreserveSig]
        int SetSite([MarshalAs(UnmanagedType.IUnknown)]object site);

        [PreserveSig]
        int GetSite(ref Guid guid, IntPtr ppvSite);
    }

    //DialBHO class. Derives from the IObjectWithSite interface (see above).
    [
    ComVisible(true),
    ClassInterface(ClassInterfaceType.None),
    Guid("791B352E-D98F-4DDB-B91E-4AD24E178551") //guid for class
    ]
    public partial class DialBHO : IObjectWithSite
    {
        /// <summary>
        /// The browser this object is attached to; OnDocumentComplete compares event frames against
        /// it and GetSite queries it for interfaces.
        /// </summary>
        private SHDocVw.WebBrowser browser;
        /// <summary>
        /// Optional country part of 1 to 4 digits with an optional plus, optional area part of 1 to
        /// 4 digits possibly in parentheses, then two digits followed by two groups of 1 to 4
        /// digits.
        /// </summary>
        private readonly string phRegExp = @"((\+|\+\s)?\d{1,4}[-.\s]?)?((\(?\d{1,4}\)?|\(\d{1}\)\s?\d{1,4})[-.\s]?)?(\d{2}[\s]?\d{1,4}[-.\s]?\d{1,4})";//hard code
        /// <summary>
        /// Characters allowed directly before a match; a match preceded by anything else, such as a
        /// letter, is skipped.
        /// </summary>
        private readonly string prefix = " -:";
        /// <summary>
        /// Characters allowed directly after a match; a match at the very end of the text needs
        /// none.
        /// </summary>
        private readonly string postfix = ". ,";
        /// <summary>
        /// A match must contain at least one of these separators, so a bare run of digits like
        /// 5551234567 is not linked.
        /// </summary>
        private readonly string phonesplits = "+.-() ";
        /// <summary>
        /// Matches of exactly four digits, a hyphen and four digits, such as 1234-5678, are
        /// skipped.
        /// </summary>
        private readonly string exception = @"^\d{4}-\d{4}$";
        /// <summary>
        /// Text whose parent is an OPTION element is left unchanged.
        /// </summary>
        private readonly string option = "OPTION";   // ignor tag option
        private void OnDocumentComplete(object frame, ref object urlObj) // onDocumentComplete
        {
            //only operate if browser/frame match
            if (browser != frame)
                return;

            // Remembered so OnDownloadComplete can tell whether a later download belongs to the
            // same page.
            lastBrowselink = ((SHDocVw.IWebBrowser2)browser).LocationURL;

            mshtml.IHTMLDocument2 document = (mshtml.IHTMLDocument2)((SHDocVw.IWebBrowser2)browser).Document;
            if (document == null || document.body == null)
            {
                return;
            }

            mshtml.IHTMLDOMNode documentBodyAsDomNode = document.body as mshtml.IHTMLDOMNode;

            if (documentBodyAsDomNode == null)
            {
                // Falls back to the body's owning document when the body element does not expose
                // IHTMLDOMNode.
                documentBodyAsDomNode = document.body.document as mshtml.IHTMLDOMNode;
            }

            if (documentBodyAsDomNode == null)
            {
                return;
            }

            ParseDOM(document, documentBodyAsDomNode);

        }
        /// <summary>
        /// Children are processed before the node itself, and each call catches its own exceptions,
        /// so a failure in one child stops only that child's subtree and the parent carries on.
        /// </summary>
        private void ParseDOM(mshtml.IHTMLDocument2 document, mshtml.IHTMLDOMNode node)
        {
            try
            {
                // Anchors are not descended into, so existing links and links inserted by an
                // earlier pass are never wrapped again.
                if (!node.nodeName.Equals("a", StringComparison.OrdinalIgnoreCase) && node.hasChildNodes())
                {
                    mshtml.IHTMLDOMChildrenCollection childCollection = (mshtml.IHTMLDOMChildrenCollection)node.childNodes;
                    foreach (mshtml.IHTMLDOMNode childNode in childCollection)
                    {
                        ParseDOM(document, childNode);
                    }
                }

                if (node.nodeName == "#text" && node.nodeValue != null && node.nodeValue.ToString() != string.Empty)
                {
                    // option no parent ignor # tag
                    if (node.parentNode != null)
                    {
                        if (this.option.Equals(node.parentNode.nodeName, StringComparison.InvariantCultureIgnoreCase))
                            return;

                        mshtml.IHTMLElement ordinaryElement = node.parentNode as mshtml.IHTMLElement;
                        // Text whose parent element has both a class name and an id is left
                        // unchanged.
                        if (ordinaryElement != null && !string.IsNullOrEmpty(ordinaryElement.className) && !string.IsNullOrEmpty(ordinaryElement.id))
                        {
                            return;
                        }
                    }

                    //gets the current HTML values
                    string value = node.nodeValue.ToString();

                    //regular expression match
                    Match match = Regex.Match(value, phRegExp, RegexOptions.Singleline);

                    if (match.Success)
                    {
                        int currentindex = 0;
                        bool result = false;
                        while (match.Success)
                        {
                            // For "Call 555-1234" the match 555-1234 has 7 digits, is preceded by
                            // a space, ends the string and does not fit the exception, so it
                            // passes; "12345" fails with fewer than 6 digits.
                            if (Regex.Replace(match.Value, @"[^0123456789]", "").Length < 6 || match.Index > 0 && !this.prefix.Contains(value[match.Index - 1].ToString()) ||  //prefix
                                value.Length > match.Index + match.Length && !this.postfix.Contains(value[match.Index + match.Length].ToString()) ||                         //postfix
                                Regex.Match(match.Value, this.exception).Success)       //exception
                            {
                                match = match.NextMatch();
                                continue;
                            }

                            if (match.Value.IndexOfAny(this.phonesplits.ToCharArray()) < 0)
                            {
                                match = match.NextMatch();
                                continue;
                            }

                            // Text between the end of the last linked match and this one is
                            // inserted as a clone before the original node, which keeps the
                            // original order.
                            if (match.Index > currentindex)  //add prefix text node
                            {
                                string text = value.Substring(currentindex, match.Index - currentindex);

                                // add text node
                                mshtml.IHTMLDOMNode textNode = node.cloneNode(false);
                                textNode.nodeValue = text;
                                node.parentNode.insertBefore(textNode, node);
                            }

                            //adds hyperlink
                            mshtml.IHTMLElement linkElement = document.createElement("<a></a>");
                            // The raw matched text, separators included, goes into the link
                            // address.
                            linkElement.setAttribute("href", "DialFromYA://" + match.Value + "/", 0);
                            linkElement.setAttribute("title", "Dial from Your Assistant: " + match.Value, 1);
                            linkElement.style.backgroundColor = "#C0C0C0";
                            linkElement.style.color = "#000000";

                            //Wrap Node in it
                            mshtml.IHTMLDOMNode linkTextNode = node.cloneNode(false);
                            linkTextNode.nodeValue = match.Value;

                            ((mshtml.IHTMLDOMNode)linkElement).appendChild(linkTextNode);

                            //adds to document
                            node.parentNode.insertBefore(linkElement as mshtml.IHTMLDOMNode, node);
                            result = true;

                            // Advances past this match so the next prefix slice starts after it.
                            currentindex = match.Index + match.Length;
                            match = match.NextMatch();
                        }

                        // The original node is replaced only when at least one link was inserted;
                        // otherwise its text stays untouched.
                        if (result)
                        {
                            if (currentindex < value.Length)
                            {
                                //add the rest of text
                                string text = value.Substring(currentindex);

                                //add text node
                                mshtml.IHTMLDOMNode textNode = node.cloneNode(false);
                                textNode.nodeValue = text;
                                node.parentNode.insertBefore(textNode, node);
                            }
                            //removes original node, after parsing
                            node.parentNode.removeChild(node);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //no need for error handling (no need to disturb user)
            }
        }
        [ComRegisterFunction()]
        public static void RegisterBHO(Type t)
        {
            // Runs at COM registration; opens the Browser Helper Objects key under
            // HKEY_LOCAL_MACHINE for writing, creating it if absent.
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(BHOKEYNAME, true);//creates necessary registry keys

            if (registryKey == null)
                registryKey = Registry.LocalMachine.CreateSubKey(BHOKEYNAME);

            // Format "B" gives the GUID in braces, the form used as the subkey name.
            string guid = t.GUID.ToString("B");//guid for the class

            RegistryKey ourKey = registryKey.OpenSubKey(guid);

            // An existing subkey is kept as it is, so registering twice creates no duplicate.
            if (ourKey == null)
                ourKey = registryKey.CreateSubKey(guid);//adds the guid value as a key.

            registryKey.Close();//after doing what we need to do, lets return the resource.
            ourKey.Close();
        }
        [ComUnregisterFunction()]
        public static void UnregisterBHO(Type t)
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(BHOKEYNAME, true);//obtains key from where we want to remove values.

            string guid = t.GUID.ToString("B");//obtains the String value of our guid class.

            if (registryKey != null)
                registryKey.DeleteSubKey(guid, false);//delete the subkey. (key with name as guid)
        }
        public static string BHOKEYNAME = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Browser Helper Objects";
        private string lastBrowselink = string.Empty;
        /// <summary>
        /// Re-runs the parse when a download finishes on the same non-blank URL, so text added
        /// after the document completed can be linked; text already inside anchors is skipped.
        /// </summary>
        private void OnDownloadComplete()
        {
            if (this.lastBrowselink != "about:blank" && this.lastBrowselink == ((SHDocVw.IWebBrowser2)browser).LocationURL)
            {
                object urlObj = null;
                OnDocumentComplete(browser, ref urlObj);
            }
        }
        /// <summary>
        /// Writes a null pointer to ppvSite first, then queries the browser for the requested
        /// interface and writes that; a zero ppvSite or a failed query throws, and with no browser
        /// it returns 0 leaving null.
        /// </summary>
        public int GetSite(ref Guid guid, IntPtr ppvSite)
        {
            if (!ppvSite.Equals(IntPtr.Zero))//if pointer not Zero
            {
                //pass a NULL pointer to ppvSite through IntPtr
                IntPtr punk = IntPtr.Zero;
                Marshal.WriteIntPtr(ppvSite, punk);

                if (browser != null)//if browser is not null
                {
                    IntPtr ptr = Marshal.GetIUnknownForObject(browser);//obtains IUnknow for browser
                    Marshal.QueryInterface(ptr, ref guid, out punk);//pass the pointer to browser object.
                    // Releases only the reference from GetIUnknownForObject; the reference in punk
                    // passes to the caller.
                    Marshal.Release(ptr);//after doing operations as with everything else release the 
                    //allocated resource.
                    if (!punk.Equals(IntPtr.Zero))
                        Marshal.WriteIntPtr(ppvSite, punk);
                    else
                        Marshal.ThrowExceptionForHR(unchecked((int)0x80004005));
                }
            }
            else
                Marshal.ThrowExceptionForHR(unchecked((int)0x80004005));
            return 0;
        }

    }
}
