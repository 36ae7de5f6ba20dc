/*
 * Defines an eight-member int enum and two shared static hashtables, initially null.
 */
using System.Collections;
using System.Windows.Forms;

namespace QuariRix
{
    public enum tIcon : int { Folder, Mp3, Other, Wma, Ogg, Wav, Missing, FolderMissing };
}

class SharedTables
{
    static internal Hashtable Primary;
    static internal Hashtable Secondary;
}
