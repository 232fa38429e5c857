// The example host's world: built as the editor would build it.
using UnityEngine;

public static partial class Host
{
    static void World()
    {
    }
}
