/*
 * Parses a binary drag buffer that holds a list of contact entries into ContactDragData objects.
 * The constructor copies the stream into Buffer. GetData runs ParseList, which reads an entry
 * count and then, for each entry, its field count and byte length before handing the entry body to
 * ParseEntry. ParseEntry decodes each field's header and value through ParseData or ParseMulti.
 * Phone properties become labelled numbers, the e-mail list becomes e-mail items, the display name
 * becomes a name item and the entry ID becomes the contact key. Any exception during parsing
 * yields an empty list.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

namespace SyriFen.PIM.DragAndDrop
{
    public class AddressBookEnhancedDragFormat : IDragFormat
    {
        private byte[] Buffer;
        private string Signature;

        /// <summary>
        /// Property codes read from each field header. Only these codes and the PhoneTypes codes
        /// add data; fields with any other property are read past and ignored.
        /// </summary>
        internal enum FieldTypes : int
        {
            Unknown = 0x0000,
            EntryID = 0x0FFF,   // EntryID as the ContactKey is shared by .PST and .MSG items
            EMails = 0x3A56,
            DisplayName = 0x3001,
        }

        /// <summary>
        /// Value types taken from each field header once the multi-value bit is cleared; any other
        /// type makes ParseData return null.
        /// </summary>
        internal enum DataTypes : int
        {
            StringA = 0x001E,
            StringW = 0x001F,
            Binary = 0x0102,
        }

        internal enum PhoneTypes : int
        {
            Unknown = 0x0000,
            Callback = 0x3A02,
            Business = 0x3A08,
            Home = 0x3A09,
            Primary = 0x3A1A,
            Business2 = 0x3A1B,
            Mobile = 0x3A1C,
            Radio = 0x3A1D,
            Car = 0x3A1E,
            Other = 0x3A1F,
            Pager = 0x3A21,
            Assistant = 0x3A2E,
            Home2 = 0x3A2F,
            Company = 0x3A57,
        }

        public AddressBookEnhancedDragFormat(Stream stream, string sourceSignature)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            // Reading stream.Length needs a stream that supports seeking. All later parsing works
            // only on this in-memory copy.
            Buffer = new byte[stream.Length];
            stream.Read(Buffer, 0, (int)stream.Length);
            Signature = sourceSignature;
        }


        /// <summary>
        /// Turns length bytes at offset into text. ANSI strings drop their last byte and UTF-16
        /// strings their last two before decoding, and the ASCII decoder turns bytes above 0x7F
        /// into '?'. Binary values become upper-case hex with two digits per byte, so bytes 0x0A
        /// 0xFF give "0AFF".
        /// </summary>
        private static string ParseData(byte[] buffer, int offset, int length, int type)
        {
            string result = null;
            if (type == (int)DataTypes.StringA)
            {
                length--;
                result = System.Text.Encoding.ASCII.GetString(buffer, offset, length);
            }
            if (type == (int)DataTypes.StringW)
            {
                length--;
                length--;
                result = System.Text.Encoding.Unicode.GetString(buffer, offset, length);
            }
            if (type == (int)DataTypes.Binary)
            {
                StringBuilder builder = new StringBuilder();
                for (int i = offset; i < offset + length; i++)
                {
                    builder.Append(String.Format("{0:X02}", buffer[i]));
                }
                result = builder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Reads values items in a row, each a 4-byte length followed by that many bytes, and
        /// decodes each one with ParseData. The offset is a local copy, so the caller moves past
        /// the block using its own total length. For a type not listed here, the array comes back
        /// holding only null entries.
        /// </summary>
        private static string[] ParseMulti(byte[] buffer, int offset, int values, int type)
        {
            string[] result = new string[values];
            switch ((DataTypes)type)
            {
                case DataTypes.StringA:
                case DataTypes.StringW:
                case DataTypes.Binary:
                    int length;
                    for (int i = 0; i < values; i++)
                    {
                        // each item is length followed by data
                        length = BitConverter.ToInt32(buffer, offset);
                        offset += 4;
                        result[i] = ParseData(buffer, offset, length, type);
                        offset += length;
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reads fields fields starting at offset. Each field starts with a 2-byte value type and a
        /// 2-byte property code, followed by its value.
        /// </summary>
        private ContactDragData ParseEntry(byte[] buffer, int offset, int fields)
        {
            ContactDragData dragData = new ContactDragData(Signature);
            for (; fields > 0; fields--)
            {
                // determine type
                int fieldType = BitConverter.ToInt16(buffer, offset);
                offset += 2;
                // Bit 0x1000 in the type marks a field with several values. It is cleared so that
                // the rest matches DataTypes; for example, 0x101F is a multi-valued StringW field.
                bool multi = ((fieldType & 0x1000) > 0);
                fieldType = fieldType & ~0x1000;

                // determine property
                int itemType = BitConverter.ToInt16(buffer, offset);
                offset += 2;

                string[] results = null;
                int length;
                // The multi-valued layout is a 4-byte value count, a 4-byte total byte length of
                // the values, then the values. The total length is what moves offset past them.
                if (multi)
                {
                    // this is a multi
                    //0C 00 00 00
                    int howmany = BitConverter.ToInt32(buffer, offset);
                    offset += 4;

                    // 10 00 00 00
                    length = BitConverter.ToInt32(buffer, offset);
                    offset += 4;

                    results = ParseMulti(buffer, offset, howmany, fieldType);
                    offset += length;
                }
                else
                {
                    // single field
                    //0A 00 00 00
                    length = BitConverter.ToInt32(buffer, offset);
                    offset += 4;

                    // A single value is wrapped in a one-element array, so both layouts share the
                    // handling below.
                    results = new string[1];
                    results[0] = ParseData(buffer, offset, length, fieldType);
                    offset += length;
                }

                // A property that matches a PhoneTypes code adds a phone item built from the first
                // value. Its label comes from resources, except for Business2, which gets fixed
                // text.
                string label = null;

                // determine label (for phone number)
                switch ((PhoneTypes)itemType)
                {
                    case PhoneTypes.Callback:
                        label = PimResources.GetString("callbackphone");
                        break;
                    case PhoneTypes.Business:
                        label = PimResources.GetString("businessphone");
                        break;
                    case PhoneTypes.Home:
                        label = PimResources.GetString("home");
                        break;
                    case PhoneTypes.Radio:
                        label = PimResources.GetString("radiophone");
                        break;
                    case PhoneTypes.Assistant:
                        label = PimResources.GetString("assistant");
                        break;
                    case PhoneTypes.Business2:
                        label = "Business (Secondary)";
                        break;
                    case PhoneTypes.Car:
                        label = PimResources.GetString("carphone");
                        break;
                    case PhoneTypes.Company:
                        label = PimResources.GetString("company");
                        break;
                    case PhoneTypes.Home2:
                        label = PimResources.GetString("homephonesecondary");
                        break;
                    case PhoneTypes.Mobile:
                        label = PimResources.GetString("mobilephone");
                        break;
                    case PhoneTypes.Other:
                        label = PimResources.GetString("otherphone");
                        break;
                    case PhoneTypes.Pager:
                        label = PimResources.GetString("pager");
                        break;
                    case PhoneTypes.Primary:
                        label = PimResources.GetString("primaryphone");
                        break;
                }
                if (label != null) dragData.Add(new PhoneNumberDragDataItem(label, results[0]));

                // PhoneTypes and FieldTypes share no code that either switch handles, so at most
                // one of the two switches acts on a given field.
                switch ((FieldTypes)itemType)
                {
                    case FieldTypes.EntryID:
                        // The key first takes the whole hex string. Substring(42) then keeps only
                        // what follows the first 42 characters; a shorter string makes it throw,
                        // which is logged and leaves the full string as the key.
                        dragData.Key = results[0];
                        try
                        {
                            dragData.Key = results[0].Substring(42);
                        }
                        catch (Exception ex)
                        {
                            SyriFen.Application.Log.LogException("DragAndDrop", ex);
                        }
                        break;
                    case FieldTypes.EMails:
                        // Each e-mail is labelled with the "email" resource text followed by a
                        // 1-based index, so two addresses get "…1" and "…2".
                        for (int i = 0; i < results.Length; i++)
                        {
                            dragData.Add(new EmailDragDataItem(PimResources.GetString("email") + (i + 1), results[i]));
                        }
                        break;
                    case FieldTypes.DisplayName:
                        dragData.Add(new NameDragDataItem("name", results[0]));
                        break;
                }
            }
            return dragData;
        }


        /// <summary>
        /// The buffer is a 4-byte entry count, then for each entry a 4-byte field count, a 4-byte
        /// body length and the body. Because ParseEntry gets its own copy of the offset, only the
        /// stated length moves to the next entry. Example: if the first body length is 0x50, the
        /// second entry's header starts at 4 + 8 + 80 = 92.
        /// </summary>
        private IList ParseList(byte[] buffer)
        {
            IList list = new ArrayList();
            int offset = 4;
            for (int count = BitConverter.ToInt32(buffer, 0); count > 0; count--)
            {
                // 06 00 00 00
                int fields = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                // ## ## ## ##
                int length = BitConverter.ToInt32(buffer, offset);
                offset += 4;

                ContactDragData dragData = ParseEntry(buffer, offset, fields);
                list.Add(dragData);
                // skip to next item
                offset += length;
            }

            return list;
        }


        /// <summary>
        /// Any exception, such as reading past the end of Buffer when the data is truncated, is
        /// logged and an empty list is returned, so entries parsed before the failure are dropped
        /// too.
        /// </summary>
        IList IDragFormat.GetData()
        {
            try
            {
                return ParseList(Buffer);
            }
            catch (Exception ex) { SyriFen.Application.Log.LogException("DragAndDrop", ex); }
            return new ArrayList();
        }
    }
}
