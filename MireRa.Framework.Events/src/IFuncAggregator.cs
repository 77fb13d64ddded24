using System;

namespace MireRa.Framework.Events
{
    /// <summary>
    /// Define los metodos necesario para un agregador de funciones
    /// </summary>
    public interface IFuncAggregator
    {
        #region === func ===
 
        /// <summary>
        /// Verifica si la funcion existe
        /// </summary>
        bool HasFunc(string name);

        /// <summary>
        /// Registra un method T func(object) en el aggregador
        /// </summary>
        void AddFunc<T>(string name, Func<object, T> func);

        /// <summary>
        /// Registra un method T func(TPar) en el Aggregador
        /// </summary>
        void AddFuncT<TPar, T>(string name, Func<TPar, T> func);

        /// <summary>
        /// Registra un method T func() en el aggregador
        /// </summary>
        void AddFunc<T>(string name, Func<T> func);

        /// <summary>
        /// Registra un método action en el aggregador.
        /// Este método no recibe ningún parámetro
        /// </summary>
        void AddAction(string name, Action action);

        /// <summary>
        /// Registra un método action en el aggregador.
        /// Este método recibe como parámetro un object
        /// </summary>
        void AddAction(string name, Action<object> action);

        /// <summary>
        /// Registra un método action en el aggregador.
        /// Este método recibe como parámetro un TPar
        /// </summary>
        void AddActionT<TPar>(string name, Action<TPar> func);

        /// <summary>
        /// Llama una función y retorna su resultado
        /// </summary>
        T Func<T>(string name);

        /// <summary>
        /// Llama una función y retorna su resultado
        /// </summary>
        T Func<T>(string name, object obj);

        /// <summary>
        /// Llama una función que recibe un TPar y retorna el resultado T
        /// </summary>
        T FuncT<TPar, T>(string name, TPar obj);

        #endregion
        #region === action ===

        /// <summary>
        /// Llama a una acción sin parámetros
        /// </summary>
        void Action(string name);

        /// <summary>
        /// Llama a una acción con parámetros
        /// </summary>
        void Action(string name, object obj);

        /// <summary>
        /// Llama a una acción con parámetros tipo T
        /// </summary>
        void ActionT<T>(string name, T obj);

        /// <summary>
        /// Remueve el método solicitado del aggregador
        /// </summary>
        void Remove(string name);

        /// <summary>
        /// Libera los datos usados por el aggregador
        /// </summary>
        void Dispose();
        #endregion
    }
}
