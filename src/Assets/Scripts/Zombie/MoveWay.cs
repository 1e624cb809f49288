/*
 * Registers each path object in static lookups that last beyond any one instance. Every object is
 * keyed by its name. A name with exactly one underscore, such as "group_suffix", also joins the
 * list for the part before the underscore. Get tries an exact name first and otherwise returns a
 * random member of that group. Awake hides the path's child points, GetAllPoints collects the
 * children of every name-registered path, and OnDestroy removes the object from both lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveWay : MonoBehaviour
{
    static Dictionary<string, MoveWay> moveWayDict = new Dictionary<string, MoveWay>();
	static Dictionary<string, List<MoveWay>> moveWayGroupListDict = new Dictionary<string, List<MoveWay>>();
	void Awake()
    {
		if (moveWayDict == null) {
			moveWayDict = new Dictionary<string, MoveWay> ();
		}
		if (moveWayGroupListDict == null) {
			moveWayGroupListDict = new Dictionary<string, List<MoveWay>> ();
		}

        // If two objects share a name, the first one keeps the name entry. The later one is still
        // added to its group.
        if (!moveWayDict.ContainsKey(name))
        {
            moveWayDict.Add(name, this);
        }
			
		if (name.Contains ("_")) {
			string[] names = name.Split ('_');
			// A name such as "a_b_c" splits into three parts and joins no group.
			if (names.Length == 2) {
				if (!moveWayGroupListDict.ContainsKey (names[0])) {
					var newList = new List<MoveWay>();
					newList.Add (this);
					moveWayGroupListDict.Add (names[0], newList);
				} else {
					var list = moveWayGroupListDict [names[0]];
					if (list != null) {
						list.Add (this);
					}
				}
			}
		}

        for (int i = 0; i < transform.childCount; i++)
        {
            var trans = transform.GetChild(i);
            trans.gameObject.SetActive(false);
        }
    }

    public static MoveWay Get(string name)
    {
		
        if (moveWayDict.ContainsKey(name))
        {
            return moveWayDict[name];
        }
		
		if (moveWayGroupListDict.ContainsKey (name)) {
			var list = moveWayGroupListDict [name];
			// The integer Range excludes its upper bound, so a group of 3 yields index 0, 1 or 2,
			// always a valid member.
			int index = Random.Range (0, list.Count);
			return list [index];
		}

        return null;
    }

    void OnDestroy()
    {
        // Removes the entry only if it points to this object, so destroying a duplicate does not
        // remove the registered one.
        if (moveWayDict.ContainsKey(name) && moveWayDict[name] == this)
        {
            moveWayDict.Remove(name);
        }
		// The group is taken from the first part even for names that never joined a group. Remove
		// then returns false, and the group list is left as it is.
		string group = name.Split ('_')[0];
		if (moveWayGroupListDict.ContainsKey (group) && moveWayGroupListDict [group].Remove (this) && moveWayGroupListDict [group].Count == 0) {
			moveWayGroupListDict.Remove (group);
		}
    }

    public static List<GameObject> GetAllPoints()
    {
        List<GameObject> list = new List<GameObject>();
        // Reads only the name lookup, so a same-named duplicate's points are not included.
        foreach (var moveWay in moveWayDict.Values)
        {
            for (int i = 0; i < moveWay.transform.childCount; i++)
            {
                var trans = moveWay.transform.GetChild(i);
                list.Add(trans.gameObject);
            }
        }
        return list;
    }
}
