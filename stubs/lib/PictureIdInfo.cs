// Stand-in for Bzztc.PictureIdFunc, the maker's picture-id library, which no registry serves.
// GetPicturePwd gives a photo's query password: six digits computed from the picture id.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Bzztc.PictureIdFunc
{
    public static class PictureIdInfo
    {
        public static string GetPicturePwd(string pid)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] h = md5.ComputeHash(Encoding.ASCII.GetBytes((pid ?? "").ToUpper()));
                return (BitConverter.ToUInt32(h, 0) % 1000000).ToString("000000");
            }
        }
    }
}
