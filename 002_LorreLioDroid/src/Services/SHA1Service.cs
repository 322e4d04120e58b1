/*
 * Computes SHA-1 digests of byte arrays as Base64 text and checks a file against an expected
 * digest.
 */
using System;
using System.Security.Cryptography;
using LorreLio.Interfaces.AppServices;

namespace LorreLio.Droid.Services
{
    public class SHA1Service : ISHA1Service
    {
        public bool SHAMatch(byte[] file, string sha1)
        {
            using (var sha = new SHA1CryptoServiceProvider())
            {
                // The comparison is exact and case-sensitive; a 20-byte digest encodes to 28
                // characters ending in one '='.
                return sha1 == Convert.ToBase64String(sha.ComputeHash(file));
            }

        }

        public string GetSHA1(byte[] file)
        {
            using (var sha = new SHA1CryptoServiceProvider())
            {
                return Convert.ToBase64String(sha.ComputeHash(file));
            }
        }
    }
}
