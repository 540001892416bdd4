/*
 * Keeps one value of type T, stored as an XML string in SecurePlayerPrefs under the key given to
 * the constructor. The constructor loads it at once, and Get returns that cached value without
 * touching storage. Save serializes its argument, writes it and saves SecurePlayerPrefs. Save does
 * not change the cached value, so Get after Save still returns the object loaded at construction
 * unless the caller reuses that same instance.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace SecPlayerPrefs
{
    public class SecureDataManager<T> where T : new()
    {
        /// <summary>
        /// The cached value that Get returns; it is set only in the constructor.
        /// </summary>
        private T stats;
        private string key;
        /// <summary>
        /// Инициализирует новый экземпляр зашифрованного (кодированного) сохранителя.
        /// </summary>
        /// <param name="filename">Имя.</param>
        public SecureDataManager(string filename)
        {
            this.key = filename;
            this.stats = Load();
        }
        /// <summary>
        /// Загружает данные.
        /// </summary>
        /// <returns>Тип приводимый пользователем.(Тип можно передать в скобках.)</returns>
        public T Get()
        {
            return stats;
        }
        /// <summary>
        /// Загружает данные из памяти.
        /// </summary>
        /// <returns>Данные.</returns>
        private T Load()
        {     
            if (!SecurePlayerPrefs.HasKey(this.key))
            {
                
                // With no stored entry, value types get default(T), which is never null, and
                // reference types get a fresh new T(). For example, int gives 0, and a class gives
                // a default-constructed object.
                return default(T) != null ? default(T) : new T();
            }
            // XmlSerializer throws if the stored string is not valid XML for T, and nothing here
            // catches it, so the constructor throws too.
            return this.DeserializeObject(SecurePlayerPrefs.GetString(this.key));
        }
        /// <summary>
        /// Сериализует и сохраняет данные.
        /// </summary>
        /// <param name="stats">Данные.</param>
        public void Save(T stats)
        {
            var serializedObject = SerializeObject(stats);   
            SecurePlayerPrefs.SetString(this.key, serializedObject);
            SecurePlayerPrefs.Save();
        }
        /// <summary>
        /// сериализует (кодирует в строку) объект.
        /// </summary>
        /// <param name="pObject">Объект.</param>
        /// <returns>Кодированная в строку информация.</returns>
        private string SerializeObject(T pObject)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlSerializer xs = new XmlSerializer(typeof(T));

            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
            xs.Serialize(xmlTextWriter, pObject);
            // The writer wrote into memoryStream, so ToArray returns the UTF-8 XML bytes it produced.
            return UTF8ByteArrayToString(memoryStream.ToArray());
        }
        /// <summary>
        /// Десереализует (раскодирует из строку) объект.
        /// </summary>
        /// <param name="pXmlizedString">Кодированная информация.</param>
        /// <returns>объект.</returns>
        private T DeserializeObject(string pXmlizedString)
        {
            XmlSerializer xs = new XmlSerializer(typeof(T));
            // Turns the string back into the same UTF-8 bytes that SerializeObject produced, so
            // the serializer reads exactly what was written.
            MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
            return (T)xs.Deserialize(memoryStream);
        }
        /// <summary>
        /// Преобразует Сообщение о преобразовании строки в корректную кодировку.
        /// </summary>
        /// <param name="characters">характеры.</param>
        /// <returns>кодированная информация.</returns>
        private static string UTF8ByteArrayToString(byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetString(characters);
        }
        /// <summary>
        /// Преобразует строку в массив байт UTF-8.
        /// </summary>
        /// <param name="pXmlString">строка.</param>
        /// <returns>кодированная байт карта.</returns>
        private static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(pXmlString);
        }
    }
}
