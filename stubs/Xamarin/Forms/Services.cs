// Stands in for the Xamarin.Forms DependencyService, MessagingCenter and Device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        private static readonly Dictionary<Type, Type> registered = new Dictionary<Type, Type>();
        private static readonly List<Type> implementors = new List<Type>();
        private static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();
        private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            lock (instances)
            {
                var type = Find(typeof(T));
                if (type == null)
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && scanned.Add(a)))
                    {
                        implementors.AddRange(assembly.GetCustomAttributes<DependencyAttribute>().Select(a => a.Implementor));
                    }
                    type = Find(typeof(T));
                }
                if (type == null)
                {
                    return null;
                }
                if (!instances.TryGetValue(type, out var instance))
                {
                    instances[type] = instance = Activator.CreateInstance(type);
                }
                return (T)instance;
            }
        }

        public static void Register<T>() where T : class
        {
            lock (instances)
            {
                implementors.Insert(0, typeof(T));
            }
        }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (instances)
            {
                registered[typeof(T)] = typeof(TImpl);
            }
        }

        private static Type Find(Type service)
        {
            return registered.TryGetValue(service, out var type) ? type : implementors.FirstOrDefault(service.IsAssignableFrom);
        }
    }

    public static class MessagingCenter
    {
        /// <summary>
        /// Subscribers are held by strong references until Unsubscribe removes them, unlike
        /// Xamarin.Forms, which holds them weakly so that a collected subscriber drops out. A null
        /// subscriber, callback or sender is not rejected here, where Xamarin.Forms throws
        /// ArgumentNullException.
        /// </summary>
        private static readonly List<(object Subscriber, string Message, Type Sender, Type Args, object Source, Action<object, object> Callback)> subscriptions =
            new List<(object, string, Type, Type, object, Action<object, object>)>();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            Deliver(sender, message, typeof(TSender), null, null);
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            Deliver(sender, message, typeof(TSender), typeof(TArgs), args);
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            Remove(subscriber, message, typeof(TSender), null);
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            Remove(subscriber, message, typeof(TSender), typeof(TArgs));
        }

        private static void Add(object subscriber, string message, Type sender, Type args, object source, Action<object, object> callback)
        {
            lock (subscriptions)
            {
                subscriptions.Add((subscriber, message, sender, args, source, callback));
            }
        }

        private static void Remove(object subscriber, string message, Type sender, Type args)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.Sender == sender && s.Args == args);
            }
        }

        private static void Deliver(object sender, string message, Type senderType, Type argsType, object args)
        {
            List<Action<object, object>> callbacks;
            lock (subscriptions)
            {
                callbacks = subscriptions.Where(s => s.Message == message && s.Sender == senderType && s.Args == argsType && (s.Source == null || s.Source == sender))
                    .Select(s => s.Callback).ToList();
            }
            foreach (var callback in callbacks)
            {
                callback(sender, args);
            }
        }
    }

    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";

        public static string RuntimePlatform
        {
            // Always reports Android, unlike Xamarin.Forms, which reports the platform the app
            // actually runs on.
            get { return Android; }
        }

        internal static SynchronizationContext Context { get; set; }

        public static void BeginInvokeOnMainThread(Action action)
        {
            var context = Context;
            // With no Context set, the action runs at once on the calling thread, unlike
            // Xamarin.Forms, which always runs it on the platform's main thread.
            if (context == null)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            }));
        }
    }
}
