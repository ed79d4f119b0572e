/*
 * Turns a framed byte stream back into its payload: Decode skips three header bytes, reads one
 * flag byte, then may DES-decrypt the remaining bytes, inflate them with Deflate, or do both in
 * that order. Each step writes into one of two static MemoryStreams that are shared by every call,
 * so Decrypt holds syncRoot for the whole decode. Callers get a fresh array from ToArray, never
 * the shared stream itself. If neither flag is set, the bytes left after the header are returned
 * unchanged.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace PKIWeb.Protection {
    /// <remarks/>
    internal class ResourceDecryptor {
        /// <summary>
        /// Lock taken by Decrypt so that two decodes cannot write into the shared streams at the
        /// same time.
        /// </summary>
        private static readonly object syncRoot;

        /// <summary>
        /// Sentinel for Decode: int.MaxValue means the decrypt buffer's capacity would be taken
        /// from the input length.
        /// </summary>
        private static readonly int decryptedCapacity;

        /// <summary>
        /// Sentinel for Decode: int.MinValue means the inflate buffer's capacity would be twice the
        /// decrypted length.
        /// </summary>
        private static readonly int inflatedCapacity;

        private static readonly System.IO.MemoryStream decryptedStream;

        private static readonly System.IO.MemoryStream inflatedStream;

        private static readonly byte reserved;

        static ResourceDecryptor() {
            decryptedStream = null;
            inflatedStream = null;
            decryptedCapacity = 2147483647;
            inflatedCapacity = -2147483648;
            // Both buffers start with zero capacity and grow as Decode writes to them;
            // SetLength(0) clears them before each use.
            decryptedStream = new System.IO.MemoryStream(0);
            inflatedStream = new System.IO.MemoryStream(0);
            syncRoot = new object();
        }

        public ResourceDecryptor() {
        }

        /// <summary>
        /// Returns the text before the first comma of the full name, so "Name, Version=..." gives
        /// "Name"; a name with no comma is returned whole.
        /// </summary>
        private static string GetSimpleName(System.Reflection.Assembly assembly) {
            string name;
            int comma;
            name = assembly.FullName;
            comma = name.IndexOf(',');
            if ((comma >= 0)) {
                name = name.Substring(0, comma);
            }
            return name;
        }

        private static byte[] GetPublicKeyToken(System.Reflection.Assembly assembly) {
            try {
                string fullName;
                int index;
                byte[] token;
                fullName = assembly.FullName;
                // Both spellings are tried because IndexOf with a string argument is
                // case-sensitive.
                index = fullName.IndexOf("PublicKeyToken=");
                if ((index < 0)) {
                    index = fullName.IndexOf("publickeytoken=");
                }
                if ((index < 0)) {
                    return null;
                }
                // 15 is the length of "PublicKeyToken=", so index now points at the token's first
                // character.
                index = (index + 15);
                // A token written as "null" means the assembly is unsigned, so there is no key to
                // return.
                if (fullName[index] == 'n' || fullName[index] == 'N') {
                    return null;
                }
                string hex;
                hex = fullName.Substring(index, 16);
                long value;
                // The 16 hex characters give the 8 token bytes; any parse error or a name too
                // short for Substring lands in the catch and yields null.
                value = long.Parse(hex, System.Globalization.NumberStyles.HexNumber);
                token = BitConverter.GetBytes(value);
                // BitConverter writes the low byte first on little-endian machines, so reversing
                // puts the bytes back in the order they appear in the name.
                Array.Reverse(token);
                return token;
            }
            catch {
            }
            return null;
        }

        internal static byte[] Decrypt(System.IO.Stream stream) {
            object lockObject;
            // The lock covers the entire Decode call because its result is read back out of the
            // shared static streams.
            System.Threading.Monitor.Enter(lockObject = syncRoot);
            try {
                return Decode(((long)(97)), stream);
            }
            finally {
                System.Threading.Monitor.Exit(lockObject);
            }
        }

        internal static byte[] TryDecrypt(long seed, System.IO.Stream stream) {
            try {
                return Decrypt(stream);
            }
            catch {
                // Falls back to an unlocked Decode if the locked call throws; the stream has
                // already been partly read by the first attempt.
                return Decode(((long)(97)), stream);
            }
        }

        internal static byte[] Decode(long seed, object source) {
            System.IO.Stream input;
            System.IO.Stream current;
            System.IO.MemoryStream result;
            int index;
            ushort flags;
            input = (source as System.IO.Stream);
            current = input;
            result = null;
            // Reads and discards header bytes 1 to 3; the fourth byte read is the flag byte.
            for (index = 1; index < 4; index++) {
                input.ReadByte();
            }
            flags = ((ushort)(input.ReadByte()));
            // Flags are stored inverted. For example, a stored 0xF5 becomes 0xFF0A, which sets bit
            // 2 (decrypt) and bit 8 (inflate). At end of stream, -1 becomes 0xFFFF, whose
            // complement is 0, so no step runs.
            flags = ((ushort)(~flags));
            if ((flags & 2) != 0) {
                System.Security.Cryptography.DESCryptoServiceProvider des;
                byte[] iv;
                byte[] key;
                bool keyIsEmpty;
                System.Security.Cryptography.ICryptoTransform decryptor;
                int inputBlockSize;
                des = new System.Security.Cryptography.DESCryptoServiceProvider();
                iv = new byte[8];
                // After the flag byte the stream holds an 8-byte IV, then an 8-byte key, then the
                // ciphertext.
                input.Read(iv, 0, 8);
                des.IV = iv;
                key = new byte[8];
                input.Read(key, 0, 8);
                keyIsEmpty = true;
                foreach (byte value in key) {
                    if ((value != 0)) {
                        keyIsEmpty = false;
                        break;
                    }
                }
                // An all-zero key field makes Decode use the executing assembly's public key token
                // as the key instead.
                if (keyIsEmpty) {
                    key = ResourceDecryptor.GetPublicKeyToken(System.Reflection.Assembly.GetExecutingAssembly());
                }
                des.Key = key;
                if ((ResourceDecryptor.decryptedStream == null)) {
                    if ((ResourceDecryptor.decryptedCapacity == int.MaxValue)) {
                        ResourceDecryptor.decryptedStream.Capacity = ((int)(input.Length));
                    } else {
                        ResourceDecryptor.decryptedStream.Capacity = ResourceDecryptor.decryptedCapacity;
                    }
                }
                ResourceDecryptor.decryptedStream.SetLength(0);
                ResourceDecryptor.decryptedStream.Position = 0;
                decryptor = des.CreateDecryptor();
                inputBlockSize = decryptor.InputBlockSize;
                {
                    byte[] outputBlock;
                    outputBlock = new byte[decryptor.OutputBlockSize];
                    {
                        byte[] inputBlock;
                        int position;
                        inputBlock = new byte[decryptor.InputBlockSize];
                        position = ((int)(input.Position));
                        {
                            int written;
                            // Full blocks are transformed only while more bytes remain after them,
                            // so the last block, which may be partial, goes to TransformFinalBlock
                            // to remove padding. With position 20 and length 44, blocks start at
                            // 20 and 28, and the final 8 bytes go to TransformFinalBlock.
                            while (((position + inputBlockSize) < input.Length)) {
                                input.Read(inputBlock, 0, inputBlockSize);
                                written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                                ResourceDecryptor.decryptedStream.Write(outputBlock, 0, written);
                                position = (position + inputBlockSize);
                            }
                            {
                                byte[] finalBlock;
                                input.Read(inputBlock, 0, ((int)((input.Length - position))));
                                finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, ((int)((input.Length - position))));
                                ResourceDecryptor.decryptedStream.Write(finalBlock, 0, finalBlock.Length);
                            }
                        }
                    }
                }
                current = ResourceDecryptor.decryptedStream;
                // Rewinds so the inflate step reads the plaintext from its start.
                current.Position = 0;
                result = ResourceDecryptor.decryptedStream;
            }
            if ((flags & 8) != 0) {
                System.IO.Compression.DeflateStream inflater;
                int bufferSize;
                int read;
                byte[] buffer;
                if ((ResourceDecryptor.inflatedStream == null)) {
                    if ((ResourceDecryptor.inflatedCapacity == int.MinValue)) {
                        ResourceDecryptor.inflatedStream.Capacity = (((int)(current.Length)) * 2);
                    } else {
                        ResourceDecryptor.inflatedStream.Capacity = ResourceDecryptor.inflatedCapacity;
                    }
                }
                ResourceDecryptor.inflatedStream.SetLength(0);
                ResourceDecryptor.inflatedStream.Position = 0;
                // Reads from current, which is the decrypted buffer when bit 2 was set and
                // otherwise the input just after the flag byte.
                inflater = new System.IO.Compression.DeflateStream(current, System.IO.Compression.CompressionMode.Decompress);
                bufferSize = 1000;
                buffer = new byte[bufferSize];
                do {
                    read = inflater.Read(buffer, 0, bufferSize);
                    if ((read > 0)) {
                        ResourceDecryptor.inflatedStream.Write(buffer, 0, read);
                    }
                }
                while ((read >= bufferSize));
                result = ResourceDecryptor.inflatedStream;
            }
            if ((result != null)) {
                return result.ToArray();
            }
            {
                byte[] remaining;
                // Without either step, the bytes from the current position to the end are returned
                // as they are.
                remaining = new byte[(input.Length - input.Position)];
                input.Read(remaining, 0, remaining.Length);
                return remaining;
            }
        }
    }
}
