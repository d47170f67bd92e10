/*
 * Holds the base type for stored settings, a serializable bank record used inside them, and a
 * helper that turns bytes into Base64 text and back, optionally with GZip or Deflate compression.
 * AppManager serializes settings values and passes the bytes through Base64Transformation.Code; on
 * loading it passes the text through DeCode before deserializing. Base64Transformation keeps state
 * between calls: SetSource must come first, then Code or DeCode, and only then GetBytes,
 * GetString, GetStream or SaveToFile, with the same CompresionType set for both directions.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace TORRITIX
{
    /// <summary>
    /// Lets a property grid show a settings object nested inside another as an expandable node.
    /// </summary>
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class SettingsObject
    {
        /// <summary>
        /// Set by each subclass in its constructor and used by AppManager as the database row key;
        /// it stays null if a subclass never sets it.
        /// </summary>
        protected string settingsKey;

        public string GetSettingsKey()
        {
            return settingsKey;
        }
    }

    /// <summary>
    /// Required because AppManager binary-serializes arrays of this type, such as
    /// CorporateData.BankList.
    /// </summary>
    [Serializable()]
    [DisplayName("Dane banku")]
    public class Banki
    {
        private string invoiceBank;
        private string invoiceIBAN;
        private string invoiceSWIFT;

        [Description("Nazwa banku")]
        [DisplayName("Nazwa banku")]
        [Category("Bank")]
        public string InvoiceBank
        {
            get { return invoiceBank; }
            set { invoiceBank = value; }
        }

        [Description("Numer IBAN")]
        [DisplayName("Numer IBAN")]
        [Category("Bank")]
        public string InvoiceIBAN
        {
            get { return invoiceIBAN; }
            set { invoiceIBAN = value; }
        }

        [Description("Numer SWIFT")]
        [DisplayName("Numer SWIFT")]
        [Category("Bank")]
        public string InvoiceSWIFT
        {
            get { return invoiceSWIFT; }
            set { invoiceSWIFT = value; }
        }


        /// <summary>
        /// Gives the label shown for each entry in a bank list, with a fixed label while no bank
        /// name is entered.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(InvoiceBank))
            {
                return "Dane banku";
            }
            else
            {
                return InvoiceBank;
            }
        }
    }



    public class Base64Transformation
    {
        private CompresionType mvarCompresionType;
        private byte[] mvarSource;
        private byte[] mvarDestination;


        public CompresionType CompresionType
        {
            get { return mvarCompresionType; }
            set { mvarCompresionType = value; }
        }

        public bool SetSource(byte[] bytes)
        {
            mvarSource = bytes;
            return true;
        }
        /// <summary>
        /// Reads the whole stream from the start, so the stream must be seekable and report its
        /// Length. A short read, one that ends before Length, leaves an empty source and returns false.
        /// </summary>
        public bool SetSource(System.IO.Stream stream)
        {
            // Seek and Length throw on a stream that cannot seek, so only seekable streams work
            // here.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] bytes = new byte[stream.Length];
            int offset = 0;
            int buffSize = 4096;
            int read;
            do
            {
                // Reads in chunks of at most 4096 bytes: a 10000-byte stream is read as 4096, 4096
                // and 1808.
                if (stream.Length - offset > buffSize)
                {
                    buffSize = 4096;
                }
                else
                {
                    buffSize = (int)(stream.Length - offset);
                }
                read = stream.Read(bytes, offset, buffSize);
                offset += read;
            } while (read > 0 && offset < stream.Length);

            if (offset == bytes.Length)
            {
                mvarSource = bytes;
                return true;
            }
            mvarSource = new byte[] { };
            return false;
        }
        /// <summary>
        /// The file is closed once it is read.
        /// </summary>
        public bool SetSource(string filename)
        {
            using (System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                return SetSource(stream);
            }
        }


        /// <summary>
        /// NoCompresion, the default, falls through the switch, so the data is only Base64 encoded.
        /// </summary>
        public void Code()
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            switch (CompresionType)
            {
                case CompresionType.GZipStream:
                    System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress, true);

                    gzip.Write(mvarSource, 0, mvarSource.Length);
                    gzip.Close();
                    ms.Position = 0;

                    // Code replaces the source with the compressed bytes, so a second Code call
                    // without a new SetSource compresses the data again.
                    mvarSource = ms.ToArray();
                    break;
                case CompresionType.DeflateStream:
                    System.IO.Compression.DeflateStream def = new System.IO.Compression.DeflateStream(ms, System.IO.Compression.CompressionMode.Compress, true);
                    def.Write(mvarSource, 0, mvarSource.Length);
                    def.Close();
                    ms.Position = 0;

                    mvarSource = ms.ToArray();

                    break;

            }

            //********** base 64 transform
            byte[] transformed = new byte[(mvarSource.Length / 3 + 1) * 4];
            System.Security.Cryptography.ToBase64Transform xf = new System.Security.Cryptography.ToBase64Transform();
            int offsetIn = 0;
            int offsetOut = 0;

            while (offsetIn + 3 < mvarSource.Length)
            {
                int i = xf.TransformBlock(mvarSource, offsetIn, 3, transformed, offsetOut);

                offsetIn += 3;
                offsetOut += i;
            }

            // An empty source writes nothing, leaving an empty destination array.
            if (mvarSource.Length > offsetIn)
            {
                byte[] decoded = xf.TransformFinalBlock(mvarSource, offsetIn, mvarSource.Length - offsetIn);
                Array.Copy(decoded, 0, transformed, offsetOut, decoded.Length);
                offsetOut += decoded.Length;
            }
            // The buffer can be larger than the output, as with 3 bytes giving 4 characters in an
            // 8-byte buffer, so the result is trimmed to what was written.
            mvarDestination = new byte[offsetOut];


            Array.Copy(transformed, mvarDestination, offsetOut);

        }
        public byte[] GetBytes()
        {
            // Null until Code or DeCode has run.
            return mvarDestination;
        }
        public string GetString()
        {
            // After Code the bytes are Base64 characters; after DeCode they are the decoded data,
            // readable as ASCII only if they were text.
            return Encoding.ASCII.GetString(mvarDestination);
        }
        public System.IO.Stream GetStream()
        {
            return new System.IO.MemoryStream(mvarDestination);
        }
        public void SaveToFile(string filename)
        {
            // FileMode.Create overwrites an existing file.
            System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Write);

            fs.Write(mvarDestination, 0, mvarDestination.Length);
            fs.Flush();
            fs.Close();
        }

        public void DeCode()
        {
            System.Security.Cryptography.FromBase64Transform fb64 = new System.Security.Cryptography.FromBase64Transform();
            // The parameterless FromBase64Transform skips whitespace in the input; characters that
            // are not Base64 make it throw.
            mvarDestination = fb64.TransformFinalBlock(mvarSource, 0, mvarSource.Length);

            System.IO.MemoryStream msInput;
            switch (CompresionType)
            {
                case CompresionType.GZipStream:
                    msInput = new System.IO.MemoryStream(mvarDestination);
                    msInput.Position = 0;
                    System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(msInput, System.IO.Compression.CompressionMode.Decompress, true);

                    // Decompresses in 1024-byte reads until Read returns 0, collecting the output
                    // in a new stream.
                    byte[] aData = new byte[1024];
                    System.IO.MemoryStream ms = new System.IO.MemoryStream();

                    while (true)
                    {
                        int bytesRead = gzip.Read(aData, 0, 1024);

                        if (bytesRead == 0)
                        {
                            break;
                        }
                        ms.Write(aData, 0, bytesRead);
                    }
                    gzip.Close();
                    ms.Position = 0;
                    mvarDestination = ms.ToArray();
                    ms.Close();
                    break;
                case CompresionType.DeflateStream:
                    msInput = new System.IO.MemoryStream(mvarDestination);
                    msInput.Position = 0;
                    System.IO.Compression.DeflateStream def = new System.IO.Compression.DeflateStream(msInput, System.IO.Compression.CompressionMode.Decompress, true);

                    aData = new byte[1024];
                    ms = new System.IO.MemoryStream();

                    while (true)
                    {
                        int bytesRead = def.Read(aData, 0, 1024);

                        if (bytesRead == 0)
                        {
                            break;
                        }
                        ms.Write(aData, 0, bytesRead);
                    }
                    def.Close();
                    msInput.Close();
                    ms.Position = 0;

                    mvarDestination = ms.ToArray();
                    ms.Close();

                    break;

            }
        }
    }
}
