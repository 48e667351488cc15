/*
 * Saves and loads the public int, float and bool fields of every Car2DModuleBase component on this
 * GameObject as one XML file under Application.dataPath. Each module's values are copied into a
 * type built at runtime that holds only those fields, serialized with XmlSerializer, and stored as
 * a string together with the module's type name in a SaveCar entry. The whole array of entries is
 * then serialized again and written out. Loading reverses the path: read the file, deserialize the
 * array, match each entry to a module by type name, copy the values back field by field, then call
 * the module's Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using System.Reflection.Emit;

namespace Lorvizo.Car2D
{
    public abstract class Car2DModulesSettings : MonoBehaviour
    {
        /// <summary>
        /// Cached list of this GameObject's modules. It is filled from GetComponents on the first
        /// read of _modules and kept afterwards, so modules added later are not included in Save or
        /// Load.
        /// </summary>
        private List<Car2DModuleBase> modules;

        public List<Car2DModuleBase> _modules
        {
            get
            {
                if (modules == null)
                {
                    var modulesComponents = gameObject.GetComponents<Car2DModuleBase>();
                    modules = modulesComponents.ToList<Car2DModuleBase>();
                }

                return modules;
            }
        }

        /// <summary>
        /// One file entry per module. type holds the module's full type name, which is the only key
        /// Load uses to pair entries with components. data holds that module's own XML document as
        /// a string, nested as text inside the outer XML.
        /// </summary>
        public class SaveCar
        {
            public string type;
            public string data;
        }

        //save all settings in file fileName
        public void Save(string fileName = "CarDefaultSettings")
        {
            // Entries follow the order GetComponents returned. Renaming a module class or moving
            // it to another namespace changes its full type name, so entries saved before no
            // longer match it.
            SaveCar[] gameObjectsSaves = new SaveCar[_modules.Count];

            for (int i = 0; i < gameObjectsSaves.Length; i++)
            {
                gameObjectsSaves[i] = new SaveCar();
                gameObjectsSaves[i].type = _modules[i].GetType().ToString();
                gameObjectsSaves[i].data = ToXMLParse(_modules[i]);
            }

            WriteInFile(Serialize(gameObjectsSaves), fileName);
        }

        //save setting in file fileName
        public void Save(object module, string fileName = "CarDefaultSettings")
        {
            SaveCar[] gameObjectsSaves = new SaveCar[_modules.Count];
            // Starts from the existing file, so the entries of other modules are kept and only
            // entries whose type name equals the module's are rewritten. A module with no entry in
            // the file is not added, and the file must already exist or the read throws.
            gameObjectsSaves = Deserialize(ReadFromFile(fileName), gameObjectsSaves.GetType()) as SaveCar[];

            for (int i = 0; i < gameObjectsSaves.Length; i++)
            {
                for (int j = 0; j < _modules.Count; j++)
                {
                    if (gameObjectsSaves[i].type == module.GetType().ToString())
                    {
                        gameObjectsSaves[i].type = module.GetType().ToString();
                        gameObjectsSaves[i].data = ToXMLParse(module);
                    }
                }
            }

            WriteInFile(Serialize(gameObjectsSaves), fileName);
        }

        //load settings from file
        public void Load(string fileName = "CarDefaultSettings")
        {
            SaveCar[] gameObjectsSaves = new SaveCar[_modules.Count];
            gameObjectsSaves = Deserialize(ReadFromFile(fileName), gameObjectsSaves.GetType()) as SaveCar[];


            for (int i = 0; i < gameObjectsSaves.Length; i++)
            {
                for (int j = 0; j < _modules.Count; j++)
                {
                    // When several components share a type, each gets the same entry, and if the
                    // file holds two entries of one type the later one is applied last.
                    if (gameObjectsSaves[i].type == _modules[j].GetType().ToString())
                    {
                        FromXMLParse(gameObjectsSaves[i].data, _modules[j]);
                        // Init runs after the fields are copied in, so values a module sets up in
                        // Init, such as its barrel limits, are rebuilt from the loaded settings.
                        _modules[j].Init();
                    }
                }
            }
        }

        //load settings for module from file
        public void Load(object module, string fileName = "CarDefaultSettings")
        {
            SaveCar[] gameObjectsSaves = new SaveCar[_modules.Count];
            gameObjectsSaves = Deserialize(ReadFromFile(fileName), gameObjectsSaves.GetType()) as SaveCar[];

            for (int i = 0; i < gameObjectsSaves.Length; i++)
            {
                if (gameObjectsSaves[i].type == module.GetType().ToString())
                {
                    FromXMLParse(gameObjectsSaves[i].data, module);

                    // The values go into the passed object, but Init is called on every component
                    // here whose type name matches, which includes the passed module when it is
                    // one of them.
                    for (int j = 0; j < _modules.Count; j++)
                    {
                        if (gameObjectsSaves[i].type == _modules[j].GetType().ToString())
                        {
                            _modules[j].Init();
                        }
                    }
                }
            }
        }

        //create object that contein all data from module
        private string ToXMLParse(object module)
        {
            // Only public instance fields are read, and values are copied by name into the runtime
            // type. Fields of other types, such as wheel lists or rigidbody references, have no
            // match there and are left out of the XML.
            BindingFlags bindings = BindingFlags.Public | BindingFlags.Instance;

            FieldInfo[] fields = module.GetType().GetFields(bindings);
            object obj = Activator.CreateInstance(GetType(module.GetType().GetFields(bindings), module));
            FieldInfo[] fields2 = obj.GetType().GetFields(bindings);

            foreach (var field in fields2)
            {
                foreach (var moduleField in fields)
                {
                    if (field.Name == moduleField.Name)
                    {
                        field.SetValue(obj, moduleField.GetValue(module));
                    }
                }
            }
            return Serialize(obj);
        }

        //generate XML
        public string Serialize(object obj)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            serializer.Serialize(memoryStream, obj);
            // Rewinds the stream after writing so ReadToEnd returns the whole document instead of
            // an empty string.
            memoryStream.Position = 0;
            StreamReader streamReader = new StreamReader(memoryStream);
            var _xml = streamReader.ReadToEnd();
            memoryStream.Flush();
            memoryStream = null;
            streamReader = null;
            return _xml;
        }

        //parse xml
        private void FromXMLParse(string xml, object module)
        {
            BindingFlags bindings = BindingFlags.Public | BindingFlags.Instance;

            FieldInfo[] fields = module.GetType().GetFields(bindings);
            // Rebuilds the same int, float and bool layout so XmlSerializer can read what
            // ToXMLParse wrote. Both sides name the runtime type after the module's full type
            // name, so the root element matches.
            Type type = GetType(module.GetType().GetFields(bindings), module);
            object obj = Deserialize(xml, type);
            FieldInfo[] fields2 = obj.GetType().GetFields(bindings);

            foreach (var field in fields2)
            {
                foreach (var moduleField in fields)
                {
                    if (field.Name == moduleField.Name)
                    {
                        // Every int, float or bool field the module has now is overwritten. A
                        // field missing from the XML, for example one added after the file was
                        // saved, keeps the generated type's default and resets the module field to
                        // 0 or false.
                        moduleField.SetValue(module, field.GetValue(obj));
                    }
                }
            }
        }

        /// <summary>
        /// Returns a plain object; callers cast it to the type they asked for.
        /// </summary>
        private object Deserialize(string details, Type type)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            XmlReader reader = XmlReader.Create(new StringReader(details));
            return serializer.Deserialize(reader);
        }

        //write string in file in assets location
        private void WriteInFile(string xml, string fileName = "CarDefaultSettings")
        {
            // The path is Application.dataPath, "/", the name and ".xml", so the default name
            // gives CarDefaultSettings.xml directly in the data folder. An existing file is
            // overwritten.
            StreamWriter writer = new StreamWriter(Application.dataPath + "/" + fileName + ".xml");
            writer.Write(xml);
            writer.Close();
        }

        //read file from assets location
        private string ReadFromFile(string fileName = "CarDefaultSettings")
        {
            // Reads the whole file as one string; a missing file makes the StreamReader
            // constructor throw.
            StreamReader reader = new StreamReader(Application.dataPath + "/" + fileName + ".xml");
            var text = reader.ReadToEnd();
            reader.Close();
            return text;
        }

        private static readonly Dictionary<string, Type> generatedTypes = new Dictionary<string, Type>();

        //create dynamic object able for Serialize
        public Type GetType(FieldInfo[] fields, object module)
        {
            // The first call for a module type and field set defines a new dynamic assembly and a
            // new type; later calls return that same Type. This overload sits beside the inherited
            // parameterless GetType, and calls with no arguments still reach the built-in one.
            string key = module.GetType().AssemblyQualifiedName + "|" + string.Join(",", fields.Select(f => f.Name + ":" + f.FieldType).ToArray());
            Type cached;
            if (generatedTypes.TryGetValue(key, out cached))
            {
                return cached;
            }

            var aName = new AssemblyName("DynamicAssembly");

            AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(aName, AssemblyBuilderAccess.RunAndSave);

            ModuleBuilder mb = ab.DefineDynamicModule(aName.Name, aName.Name + ".dll");

            TypeBuilder tb = mb.DefineType(module.GetType().ToString(), TypeAttributes.Public);

            foreach (var field in fields)
            {
                // Only int, float and bool fields become public fields of the new type; strings,
                // enums, doubles, lists and object references are dropped.
                if (field.FieldType == typeof(int) || field.FieldType == typeof(float) || field.FieldType == typeof(bool))
                {
                    tb.DefineField(field.Name, field.FieldType, FieldAttributes.Public);
                }
            }

            var t = tb.CreateType();
            generatedTypes[key] = t;
            return t;
        }

        /// <summary>
        /// Keeps only the text after the last '/'. For example, "Assets/Config/Car.xml" loses
        /// "Assets/", then "Config/", and returns "Car.xml"; a name with no '/' comes back
        /// unchanged.
        /// </summary>
        private static string removeFolderNames(string fullPath)
        {
            while (fullPath.Contains("/"))
            {
                int num = fullPath.IndexOf('/');
                fullPath = fullPath.Remove(0, num + 1);
            }

            return fullPath;
        }
    }
}
