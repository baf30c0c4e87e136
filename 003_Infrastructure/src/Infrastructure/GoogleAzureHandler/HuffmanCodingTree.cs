/*
 * Maps each store name and item name of a set of receipts to a binary-digit code derived from its
 * string hash, then uses those codes to encode receipts as code strings and decode them back.
 * _encodedTree (hash to code), _decodedTree (code to hash) and _tokenMapping (hash to name) are
 * shared by the methods. EncodeData or LoadTree fills them; while _encodedTree is empty, Encode
 * falls back to plain JSON or TLE text. The EncodingStrategy setting chooses the Huffman or TLE
 * path for both Encode and Decode. ConvertToEncoding serialises the maps in the layout that
 * LoadTree reads.
 */
using Domain.Catalog;
using Domain.DataAccessInterfaces.Interfaces;
using Domain.DataStructs.DynamicArrayList;
using Domain.DataStructs.HashMap;
using Domain.DataStructs.HashMap.Models;
using Domain.Entities;
using Infrastructure.DataBases;
using Infrastructure.Encoding;
using Infrastructure.Enums;
using Infrastructure.Helper;
using JetEntityFrameworkProvider;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Infrastructure.GoogleAzureHandler
{
    [Serializable]
    public partial class HuffmanCodingTree : IHuffmanCoding
    {
        public void EncodeData(List<IReceipt> receipts)
        {
            // A missing Encoding setting counts as false, and any value bool.Parse cannot read
            // throws FormatException.
            string? requiresEncoding = ConfigurationManager.AppSettings["Encoding"];
            if(requiresEncoding == null)
            {
                requiresEncoding = "false";
            }

            if (!bool.Parse(requiresEncoding))
            {
                return;
            }


            _encodedTree = createEncodedTree(receipts);
            // Distinct hash keys give distinct binary strings, so inverting the map produces no
            // duplicate keys.
            _decodedTree = _encodedTree.ToDictionary(x => x.Value, x => x.Key);
        }

        public string Encode(IReceipt? receipt)
        {
            string? eka = ConfigurationManager.AppSettings["EncodingStrategy"];

            if (eka == null)
            {
                eka = "Huffman";
            }

            // The setting is read on every call. A missing value means Huffman, and any value
            // other than Huffman or TLE throws.
            switch (eka)
            {
                case "Huffman":
                    return EncodeV1(receipt);
                case "TLE":
                    return EncodeV2(receipt);
                default:
                    throw new NotSupportedException("Unknown encoding strategy: " + eka);
            }
        }

        public IReceipt? Decode(string encodedData)
        {
            string? eka = ConfigurationManager.AppSettings["EncodingStrategy"];

            if (eka == null)
            {
                eka = "Huffman";
            }

            switch (eka)
            {
                case "Huffman":
                    return DecodeV1(encodedData);
                case "TLE":
                    return DecodeV2(encodedData);
                default:
                    throw new NotSupportedException("Unknown encoding strategy: " + eka);
            }
        }



        public void LoadTree()
        {
            var uow = _contextProvider.CreateUnitOfWork();
            // With no Encoding row for this Id, the maps are left as they are.
            if (uow.Get<Encoding>().FirstOrDefault(x => x.Id == Id) is not Encoding encode)
            {
                return;
            }

            try
            {
                MemoryStream ms = new MemoryStream(encode.EncodedTree);
                BinaryReader br = new BinaryReader(ms);
                // Layout as written by ConvertToEncoding: an entry count, then for each entry an
                // Int32 key, a length-prefixed token name, an Int32 byte count and that many
                // bytes.
                int count = br.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    int key = br.ReadInt32();
                    string tokenName = br.ReadString();
                    int tokenLength = br.ReadInt32();
                    var allocated = new byte[tokenLength];
                    ms.Read(allocated, 0, allocated.Length);
                    // Each byte becomes a 16-digit binary group, so 3 bytes give a 48-character
                    // code.
                    string value = Pad(allocated);
                    _encodedTree.Add(key, value);
                    _decodedTree.Add(value, key);
                    _tokenMapping.Add(key, tokenName);
                }
            }
            catch (Exception)
            {
                // On any read failure all three maps are emptied before rethrowing, so no partly
                // loaded tree stays in use.
                _encodedTree.Clear();
                _decodedTree.Clear();
                _tokenMapping.Clear();
                throw;
            }
        }

        private Dictionary<string, int> dict = new Dictionary<string, int>();

        private string EncodeV1(IReceipt receipt)
        {
            if (_encodedTree.Count == 0)//Encoding Tree doesn't exist or isn't set
            {
                return ReceiptEncoding.EncodeJSON(receipt);
            }

            string encoder= this.Encode(receipt, false);
            return encoder;
        }

        private string EncodeV2(IReceipt receipt)
        {
            if (_encodedTree.Count == 0)//Encoding Tree doesn't exists or isn't set
            {
                return ReceiptEncoding.EncodeTLE(receipt);
            }

            return this.Encode(receipt, true);
        }

        private IReceipt DecodeV1(string data)
        {
            try
            {
                // The code string is first turned into token text, which is then parsed as JSON.
                // If either step throws, the data is parsed as plain JSON, which is what EncodeV1
                // produces while the tree is empty.
                return ReceiptEncoding.DecodeJSON(this.Decode(data, _decodedTree));
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                Debug.WriteLine("Try: ReceiptEncoding.DecodeJSON(data)");
                return ReceiptEncoding.DecodeJSON(data);
            }
        }
      
        /// <summary>
        /// Same fallback as DecodeV1, with TLE parsing in place of JSON.
        /// </summary>
        private IReceipt DecodeV2(string data)
        {
            try
            {
                 return ReceiptEncoding.DecodeTLE(this.Decode(data, _decodedTree));
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                Debug.WriteLine("Try: ReceiptEncoding.DecodeTLE(data)");
                return ReceiptEncoding.DecodeTLE(data);
            }


        }

        private Dictionary<int, string> createEncodedTree(List<IReceipt> receipts)
        {
            Dictionary<int, string> buffer = new Dictionary<int, string>();
            foreach (var receipt in receipts)
            {

                // Keys are GetHashCode values, so a later name with the same hash overwrites the
                // earlier one in buffer.
                buffer[receipt.StoreName.GetHashCode()] = receipt.StoreName;
                foreach (var entry in receipt.ReceiptEntries)
                {
                    buffer[entry.Item.GetHashCode()] = entry.Item;
                }
            }

            Dictionary<int, string> output = new Dictionary<int, string>();
            foreach (var item in buffer.OrderByDescending(x => x.Key))
            {
                // The code is the key's base-two form padded to 16 digits, so 5 becomes
                // 0000000000000101. A negative key yields 32 digits, because Convert.ToString
                // gives its two's-complement form.
                output.Add(item.Key, Pad(item.Key));
                // Add throws if _tokenMapping already holds the key, for example when the tree is
                // built a second time without clearing it.
                _tokenMapping.Add(item.Key, item.Value);
            }


            return output;
        }

        /// <summary>
        /// The output is the store code, then ';;', then the item codes one after another, then a
        /// closing ';;'. Example: store code S and items A and B give S;;AB;;.
        /// </summary>
        private string Encode(IReceipt receipt, bool useTLE)
        {
            StringBuilder encodedString = new StringBuilder();
            var receiptArray = receipt.ReceiptEntries;
            var storeName = receipt.StoreName.GetHashCode();
            if (useTLE)
            {
                encodedString.Append(this.TLENew(storeName));
                encodedString.Append(";;");
                foreach (var entry in receiptArray)
                {
                    var itemName = entry.Item.GetHashCode();
                    encodedString.Append(this.TLENew(itemName));
                }
                encodedString.Append(";;");
                return encodedString.ToString();
            }

            // The indexer throws KeyNotFoundException for any store or item whose hash was not
            // among the receipts the tree was built from.
            encodedString.Append(_encodedTree[storeName]);
            encodedString.Append(";;");
            foreach (var entry in receiptArray)
            {
                var itemName = entry.Item.GetHashCode();
                encodedString.Append(_encodedTree[itemName]);
            }
            encodedString.Append(";;");
            return encodedString.ToString();
        }

        private string Decode(string data, Dictionary<string, int> decodedData)
        {
            //split data by ;;
            var splittedData = data.Split(new[] { ";;" }, StringSplitOptions.None);

            //Decode first element = storename
            //Decode second element = stored as array of items
            string receipt = "";

            // Each piece between ';;' separators is looked up whole in decodedData, including the
            // piece after the closing ';;'. A piece not found there throws KeyNotFoundException,
            // which DecodeV1 and DecodeV2 catch.
            foreach (var key in splittedData)
            {
                // A hash with a known token is replaced by its name; any other is written as the
                // number itself.
                if (_tokenMapping.ContainsKey(decodedData[key]))
                {
                    receipt += (_tokenMapping[decodedData[key]] + ";;");
                }
                else
                {
                    receipt += (decodedData[key] + ";;"); //Datum 0;;2000;;2024-10-25 15:29:44
                }
            }

            return receipt;
        }

        /// <summary>
        /// A short's base-two form has at most 16 digits, negatives included, so the result is
        /// exactly 16 characters. The bytes passed in by Pad(byte[]) bind to this overload.
        /// </summary>
        private string Pad(short number)
        {
            string binary = Convert.ToString(number, 2);
            string padded = binary.PadLeft(16, '0');

            return padded;
        }

        public string Pad(string number)
        {
            string padded = number.PadLeft(16, '0');
            return padded;
        }

        private string Pad(byte[] number)
        {
            string toParse = "";

            foreach (byte num in number)
            {
                toParse += Pad(num);
            }

            return toParse;
        }


        private string Pad(int number)
        {
            string binary = Convert.ToString(number, 2);

            string padded = binary.PadLeft(16, '0');

            return padded;
        }

        /// <summary>
        /// Writes the layout that LoadTree reads. Token names lose all whitespace, so 'Super Markt'
        /// is stored as 'SuperMarkt'.
        /// </summary>
        private Encoding ConvertToEncoding(DbContextClassifier contextClassifier)
        {
            Encoding encoding = new Encoding();
            encoding.EncodingStrategy = contextClassifier;

            List<byte> encodedTree = new List<byte>();
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((int)_encodedTree.Count);
                foreach (var item in _encodedTree)
                {
                    writer.Write((int)item.Key);
                    writer.Write(string.Concat(_tokenMapping[item.Key].Where(c => !char.IsWhiteSpace(c))));
                    // Strip drops the leading zeros before writing, so 0000000000000101 is stored
                    // as the three characters 101.
                    string value = Strip(item.Value);
                    writer.Write((int)value.Length);
                    // Write(char[]) writes the encoded bytes with no length prefix. For the digits
                    // 0 and 1 each character takes one byte, so the length written above matches
                    // the byte count.
                    writer.Write(value.ToCharArray(), 0 , value.Length); 
 
                }

                writer.Flush();
                encodedTree = stream.ToArray().ToList();
            }

            encoding.EncodedTree = encodedTree.ToArray();
            return encoding;
        }

        /// <summary>
        /// Writes only the count and each key with its token name, length-prefixed and unstripped,
        /// without the codes.
        /// </summary>
        private EncodingTokenMapping ConvertToMapping(DbContextClassifier contextClassifier)
        {
            EncodingTokenMapping encTokenMapping = new EncodingTokenMapping();
            encTokenMapping.EncodingStrategy = contextClassifier;

            List<byte> encTokenMap = new List<byte>();
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((int)_encodedTree.Count);
                foreach (var item in _encodedTree)
                {
                    writer.Write(item.Key);
                    writer.Write(_tokenMapping[item.Key]);
                }

                writer.Flush();
                encTokenMap = stream.ToArray().ToList();
            }

            encTokenMapping.EncodedTMap = encTokenMap.ToArray();
            return encTokenMapping;
        }


        /// <summary>
        /// All-zero input such as 0000000000000000 returns "0", so at least one character is always
        /// written.
        /// </summary>
        private string Strip(string binary)
        {
            string output = binary.TrimStart('0');
            if(output == String.Empty)
            {
                return "0";
            }
            return output;
        }
    }
}
