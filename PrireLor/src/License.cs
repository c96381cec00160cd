/*
 * Reads an encrypted expiry date from a license file once, in the constructor, and reports whether
 * that date has passed. The file's ASCII text is decrypted with Key plus optional UserName and
 * parsed as a Russian-culture date. Any failure leaves the date at DateTime.MinValue and adds its
 * message to ExceptionMessages.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PrireLor
{
    public class License
    {
        DateTime _LicenseDate;
        List<string> _ExceptionMessages;
        public List<string> ExceptionMessages { get { return _ExceptionMessages; } }
        public DateTime LicenseDate { get { return _LicenseDate; } }
        private string Key { get; set; }
        private string UserName { get; set; }
        private string FilePath { get; set; }
        /// <summary>
        /// With the two-argument constructor UserName stays null, which concatenation treats as
        /// empty, so the password is Key alone.
        /// </summary>
        private string UserKey { get { return Key + UserName; } }
        /// <summary>
        /// Only the date parts are compared, so the license holds through the whole of its last
        /// day, and MinValue is always unlicensed.
        /// </summary>
        public bool IsLicensed { get { return LicenseDate.Date >= DateTime.Now.Date; } }

        public License(string Key, string FilePath)
        {
            this.Key = Key;
            this.FilePath = FilePath;
            _ExceptionMessages = new List<string>();
            _LicenseDate = GetLicenseDate();
        }

        public License(string Key, string FilePath, string UserName)
        {
            this.Key = Key;
            this.FilePath = FilePath;
            this.UserName = UserName;
            _ExceptionMessages = new List<string>();
            _LicenseDate = GetLicenseDate();
        }

        private DateTime GetLicenseDate()
        {
            DateTime date;
            try
            {
                // The chain runs from file bytes to ASCII Base64 text, then to decrypted text,
                // then to a date parsed day first, so 05.03 means 5 March.
                date = DateTime.Parse(Decrypt.GetDecryptData(GetDescriptString(GetBytesFile()), UserKey), CultureInfo.GetCultureInfo("ru-RU"));
            }
            catch (Exception ex)
            {
                _ExceptionMessages.Add(ex.Message);
                date = DateTime.MinValue;
            }
            return date;
        }

        private string GetDescriptString(byte[] bytes)
        {
            try
            {
                return Encoding.ASCII.GetString(bytes);
            }
            catch (Exception)
            {
                throw new Exception("Ошибка декодирования байтов");
            }
        }

        private byte[] GetBytesFile()
        {
            try
            {
                // The catch just below replaces this exception, so callers see the read-error
                // message even when the file is missing.
                if (!File.Exists(FilePath))
                    throw new Exception("Не найден файл лицензии " + FilePath);
                return File.ReadAllBytes(FilePath);
            }
            catch (Exception)
            {
                throw new Exception("Ошибка чтения файла лицензии " + FilePath);
            }

        }
    }
}
