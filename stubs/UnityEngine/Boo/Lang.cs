// Stand-in for Boo.Lang, the Boo runtime that Unity ships: not Boo, only what the game's scripts call.
using System.Collections;

namespace Boo.Lang
{
    public class Hash : Hashtable { }

    public class List : ArrayList { }
}
