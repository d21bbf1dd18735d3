/*
 * Indexes the inspector-assigned resources array by each object's name. The dictionary is built
 * once, on Awake or on the first lookup, whichever comes first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourcePackage<Type> : MonoBehaviour where Type : Object
{
    public Type[] resources;

    Dictionary<string, Type> resourceDict;

    void Awake()
    {
        ResourcesToDict();
    }

    void ResourcesToDict()
    {
        if (resourceDict == null)
        {
            resourceDict = new Dictionary<string, Type>();
            foreach (Type resource in resources)
            {
                // Dictionary.Add throws on two resources with the same name; GetResource throws
                // KeyNotFoundException for an unknown name.
                resourceDict.Add(resource.name, resource);
            }
        }
    }

    public IEnumerable<string> ResourceNames()
    {
        ResourcesToDict();
        return resourceDict.Keys;
    }

    public Type GetResource(string name)
    {
        ResourcesToDict();
        return resourceDict[name];
    }
}
