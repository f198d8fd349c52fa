/*
 * Adapts a generic enumerator over string-to-JsonData pairs to the non-generic
 * IDictionaryEnumerator interface. Every member reads or advances the wrapped enumerator, so
 * entries come out in that enumerator's order.
 */
using System.Collections;
using System.Collections.Generic;

namespace LitJson
{
    // See http://www.mono-project.com/FAQ:_Generics#Why_do_I_get_an_ExecutionEngineException.3F
    internal class OrderedDictionaryEnumerator : IDictionaryEnumerator
    {
        IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;


        public object Current {
            get { return Entry; }
        }

        public DictionaryEntry Entry {
            get {
                KeyValuePair<string, JsonData> curr = list_enumerator.Current;
                // A new DictionaryEntry is built on each read, and Current returns it boxed.
                return new DictionaryEntry (curr.Key, curr.Value);
            }
        }

        public object Key {
            get { return list_enumerator.Current.Key; }
        }

        public object Value {
            get { return list_enumerator.Current.Value; }
        }


        public OrderedDictionaryEnumerator (IEnumerator<KeyValuePair<string, JsonData>> enumerator)
        {
            list_enumerator = enumerator;
        }


        public bool MoveNext ()
        {
            return list_enumerator.MoveNext ();
        }

        public void Reset ()
        {
            // What Reset does depends entirely on the wrapped enumerator.
            list_enumerator.Reset ();
        }
    }
}
