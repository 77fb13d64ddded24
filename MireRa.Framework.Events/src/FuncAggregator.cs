using System;
using System.Collections.Generic;

namespace MireRa.Framework.Events
{
    public class FuncAggregator : IFuncAggregator
    {
        /// <summary>
        /// Not synchronized; concurrent registration and calls need outside locking.
        /// </summary>
        private Dictionary<string, Func<dynamic, dynamic>> funcDict = new Dictionary<string, Func<dynamic, dynamic>>();

        /// <summary>
        /// registra un method. el metodo recibe un argumento object
        /// y debe retornar un objeto T
        /// </summary>
        public void AddFunc<T>(string name, Func<object, T> func)
        {
            // A null delegate is ignored and leaves any existing entry under the name untouched; a
            // non-null one replaces it.
            if (func != null)
                funcDict[name] = (argument) => func(argument);
        }

        /// <summary>
        /// registra un method T func(TPar). es un metodo que recibe un argumento TPar
        /// y debe retornar un objeto T
        /// </summary>
        public void AddFuncT<TPar, T>(string name, Func<TPar, T> func)
        {
            if (func != null)
                funcDict[name] = (argument) => func(argument);
        }

        /// <summary>
        /// registra un method T func(). es un metodo que no recibe ningun parametro
        /// y debe retornar un objeto T
        /// </summary>
        public void AddFunc<T>(string name, Func<T> func)
        {
            // The wrapper is built even when func is null, so the null check in the inner overload
            // never applies here; the call throws later.
            AddFunc<T>(name, delegate (object d) { return func(); });
        }

        /// <summary>
        /// registra un metodo action. metodo que no recibe parametro y
        /// no retorna valor
        /// </summary>
        public void AddAction(string name, Action action)
        {
            AddAction(name, delegate (object d) { action(); });
        }

        /// <summary>
        /// registra un metodo action. el metodo recibe como parametro
        /// un objeto y no retorna nada
        /// </summary>
        public void AddAction(string name, Action<object> action)
        {
            if (action != null)
                funcDict[name] = (argument) => { action(argument); return null; };
        }

        /// <summary>
        /// registra un metodo action con un valor. el
        /// metodo debe de recibir como parametro un
        /// tipo TPar y no retornar nada
        /// </summary>
        public void AddActionT<TPar>(string name, Action<TPar> action)
        {
            if (action != null)
                funcDict[name] = (argument) => { action(argument); return null; };
        }

        private Func<object, T> GetFunc<T>(string name)
        {
            if (funcDict.ContainsKey(name))
                return (o) => (T)funcDict[name](o);

            return null;
        }

        public T Func<T>(string name)
        {
            return Func<T>(name, null);
        }

        public T Func<T>(string name, object obj)
        {
            if (funcDict.ContainsKey(name))
                return (T)GetFunc<T>(name)(obj);

            // An unknown name returns default(T) instead of throwing, so a caller cannot tell a
            // missing entry from a registered function that returned default.
            return default(T);
        }

        public void Action(string name)
        {
            Action(name, null);
        }

        public void Action(string name, object obj)
        {
            // An unknown name is silently ignored.
            if (funcDict.ContainsKey(name))
                funcDict[name](obj);
        }

        public T FuncT<TPar, T>(string name, TPar obj)
        {
            if (funcDict.ContainsKey(name))
                return GetFunc<T>(name)(obj);

            return default(T);
        }

        public void ActionT<T>(string name, T obj)
        {
            if (funcDict.ContainsKey(name))
                funcDict[name](obj);
        }

        /// <summary>
        /// Verifica si un metodo existe
        /// </summary>
        public bool HasFunc(string name)
        {
            return funcDict.ContainsKey(name);
        }

        /// <summary>
        /// Remueve el método solicitado
        /// </summary>
        public void Remove(string name)
        {
            if (funcDict.ContainsKey(name))
            {
                funcDict[name] = null;
                funcDict.Remove(name);
            }
        }

        public void Dispose()
        {
            funcDict.Clear();
        }
    }
}
