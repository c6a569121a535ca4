/*
 * Gives derived classes a reflection-based Clone. It creates a new instance of the runtime type
 * with its parameterless constructor and copies each public field returned by GetFields. A field
 * whose type implements ICloneable gets a clone of its value, and any other field gets the same
 * reference. IList and IDictionary fields are then given their own collection if they are still
 * shared with the source, and any item or value that implements ICloneable is replaced by its
 * clone.
 */
using System;
using System.Collections;
using System.Reflection;

namespace NGameBase
{
    public abstract class BaseClonableObject: ICloneable
    {
        public object Clone()
        {
            object objClone = Activator.CreateInstance(this.GetType());
            // Both arrays come from the same runtime type, and i pairs each source field with the
            // entry at the same position in objFields.
            FieldInfo[] objFields = objClone.GetType().GetFields();
            int i = 0;
            foreach (FieldInfo fieldInfo in this.GetType().GetFields())
            {
                // The check uses the field's declared type, matched by interface name with case
                // ignored. A null value is copied as null.
                Type typeOfIFace = fieldInfo.FieldType.GetInterface("ICloneable", true);
                if (typeOfIFace != null)
                {
                    ICloneable cloneableValue = (ICloneable)fieldInfo.GetValue(this);
                    objFields[i].SetValue(objClone, cloneableValue == null ? null : cloneableValue.Clone());
                }
                else
                    objFields[i].SetValue(objClone, fieldInfo.GetValue(this));
                // This runs after the copy above, so a collection that was itself cloneable
                // already belongs to the clone, and only its contents are replaced. A string field
                // is IEnumerable but neither IList nor IDictionary, so it skips both branches.
                Type enumerableType = fieldInfo.FieldType.GetInterface("IEnumerable", true);
                if (enumerableType != null)
                {
                    IEnumerable enumerable = ((IEnumerable)fieldInfo.GetValue(this));
                    Type listType = objFields[i].FieldType.GetInterface("IList", true);
                    Type dictionaryType = objFields[i].FieldType.GetInterface("IDictionary", true);
                    int j = 0;
                    if (listType != null && enumerable != null)
                    {
                        // A list that is not cloneable itself was copied by reference above, so
                        // the clone gets a list of its own first. Items that cannot be cloned stay
                        // shared references.
                        IList list = ((IList)objFields[i].GetValue(objClone));
                        if (list == enumerable)
                        {
                            // The new list has the same runtime type and the same items in the
                            // same order, so list[j] below lines up with the j-th source item.
                            list = (IList)Activator.CreateInstance(list.GetType());
                            foreach (object objItem in enumerable)
                                list.Add(objItem);
                            objFields[i].SetValue(objClone, list);
                        }
                        foreach (object objItem in enumerable)
                        {
                            typeOfIFace = objItem.GetType().GetInterface("ICloneable", true);
                            if (typeOfIFace != null)
                            {
                                ICloneable cloneableItem = ((ICloneable)objItem);
                                list[j] = cloneableItem.Clone();
                            }
                            j++;
                        }
                    }
                    else if (dictionaryType != null && enumerable != null)
                    {
                        IDictionary dic = ((IDictionary)objFields[i].GetValue(objClone));
                        if (dic == enumerable)
                        {
                            dic = (IDictionary)Activator.CreateInstance(dic.GetType());
                            foreach (DictionaryEntry item in (IDictionary)enumerable)
                                dic[item.Key] = item.Value;
                            objFields[i].SetValue(objClone, dic);
                        }
                        j = 0;
                        // The loop reads the source dictionary and writes to the clone's own
                        // dictionary, so the collection being enumerated is never modified.
                        foreach (DictionaryEntry item in (IDictionary)enumerable)
                        {
                            typeOfIFace = item.Value.GetType().GetInterface("ICloneable", true);
                            if (typeOfIFace != null)
                            {
                                ICloneable cloneableItem = ((ICloneable)item.Value);
                                // Replaces the clone's values with clones but keeps the keys.
                                dic[item.Key] = cloneableItem.Clone();
                            }
                            j++;
                        }
                    }
                }
                i++;
            }
            return objClone;
        }
    }
}
