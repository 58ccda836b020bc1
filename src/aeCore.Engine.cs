using PririTia.belveVia;

namespace PririTia
{
    /// <summary>
    /// The parts of the core that the engine and the connector use: column letters, the
    /// connector's response for a message, and the files it keeps in the data folder.
    /// </summary>
    public static partial class aeCore
    {
        /// <summary>The zero-based column index of column letters ("A" is 0).</summary>
        public static int Aew7y5v(string letters)
        {
            return Connector.ColumnLettersToIndex(letters);
        }

        /// <summary>The column letters of a zero-based index (0 is "A").</summary>
        public static string IndexToLetters(int index)
        {
            return Connector.IndexToLetters(index);
        }

        /// <summary>The connector's response that carries a message instead of a table.</summary>
        public static object Ae4yGZ(string message)
        {
            return message;
        }

        /// <summary>The folder the connector keeps its files in: the data folder.</summary>
        public static string AeKB1j => DataFolder;

        public static string Ae6ywj(string folder, string file)
        {
            return Path.Combine(folder, file);
        }

        public static bool Aeq2jWy(string path)
        {
            return File.Exists(path);
        }

        public static List<string> AebGg(string path)
        {
            return File.ReadAllLines(path).ToList();
        }

        public static void Aebj6v(string path, List<string> lines)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
        }
    }
}
