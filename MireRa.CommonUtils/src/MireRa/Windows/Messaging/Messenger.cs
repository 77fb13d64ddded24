/*
 * Passes messages from senders to registered handlers by message type, with optional token
 * filtering. Registrations live in two lists: one matched only by the exact message type, and one
 * also matched by messages derived from the registered type. Each registration holds its recipient
 * and the delegate's target through weak references, so a collected recipient stops receiving
 * messages. Send and Unregister work on a snapshot array taken under the lock. Every register,
 * send and unregister queues a thread-pool cleanup that removes entries already marked dead.
 */
#nullable disable

namespace MireRa.Windows.Messaging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public sealed class Messenger {
    public static Messenger Default { get; } = new Messenger();
    public Messenger() {
    }
    /// <summary>
    /// Entries matched only when the registered type equals the sent message type.
    /// </summary>
    private readonly List<IMessageBehavior> recipientsStrict = new List<IMessageBehavior>();
    /// <summary>
    /// Entries matched for the sent type and for any type it derives from, through the
    /// contravariant interface.
    /// </summary>
    private readonly List<IMessageBehavior> recipientsOfDerivedClasses = new List<IMessageBehavior>();
    /// <summary>
    /// One registration; once marked dead it clears its references and is never revived.
    /// </summary>
    private sealed class MessageBehavior<TMessage> : IMessageBehavior<TMessage>
    {
        /// <summary>
        /// Static delegates have no target, so only the recipient's liveness is checked for them.
        /// </summary>
        private readonly bool isStaticAction;
        private WeakReference weakTarget;
        private WeakReference weakActionTarget;
        private bool m_isAlive;
        public Action<TMessage> m_action;

        public bool IsAlive {
            get => m_isAlive;
            // Writing false runs MarkForDeletionCore, which drops the references; the getter
            // itself does not check the weak references.
            private set => m_isAlive = MarkForDeletionCore(value);
        }

        public object Target {
            // A collected recipient is detected here and the entry is marked dead, so cleanup can
            // remove it.
            get {
                if (weakTarget == null || !weakTarget.IsAlive) {
                    IsAlive = false;
                    return null;
                }
                return weakTarget.Target;
            }
        }

        public object Token { get; private set; }

        public Action<TMessage> Action {
            get {
                // Null when the recipient has been collected or, for instance delegates, when the
                // delegate's target has been collected; reading it also marks the entry dead.
                if (Target == null || (!isStaticAction && (weakActionTarget == null || weakActionTarget.Target == null))) {
                    IsAlive = false;
                    return null;
                }
                return m_action;
            }
            set => m_action = value;
        }
        internal MessageBehavior(object target, Action<TMessage> action) {
            weakTarget = new WeakReference(target);
            // Records whether the method is static and, only for instance methods, keeps a weak
            // reference to its target.
            if (!(isStaticAction = action.Method.IsStatic)) {
                weakActionTarget = new WeakReference(action.Target);
            }
            Action = action;
            IsAlive = true;
        }
        internal MessageBehavior(object target, object token, Action<TMessage> action) : this(target, action) {
            Token = token;
        }
        void IMessageBehavior.MarkForDeletion() {
            IsAlive = false;
        }
        /// <summary>
        /// Clearing all the references lets them be collected even before cleanup removes the
        /// entry.
        /// </summary>
        private bool MarkForDeletionCore(bool isAlive) {
            if (!isAlive) {
                weakActionTarget = null;
                weakTarget = null;
                Action = null;
                Token = null;
            }
            return isAlive;
        }
    }
    private interface IMessageBehavior {
        bool IsAlive { get; }
        object Target { get; }
        object Token { get; }
        void MarkForDeletion();
    }
    private interface IMessageBehavior<in TMessage> : IMessageBehavior {
        Action<TMessage> Action { get; }
    }
    /// <summary>
    /// Overloads without a token store a null token; such entries receive only sends made without a
    /// token.
    /// </summary>
    public void Register<TMessage>(object recipient, Action<TMessage> action) {
        RegisterCore(recipient, null, false, action);
    }
    public void Register<TMessage>(object recipient, bool receiveDerivedMessagesToo, Action<TMessage> action) {
        RegisterCore(recipient, null, receiveDerivedMessagesToo, action);
    }
    /// <summary>
    /// A registration with a token receives sends that carry an equal token and also every send
    /// without a token.
    /// </summary>
    public void Register<TMessage>(object recipient, object token, Action<TMessage> action) {
        if (token == null) {
            throw new ArgumentNullException(nameof(token));
        }
        RegisterCore(recipient, token, false, action);
    }
    public void Register<TMessage>(object recipient, object token, bool receiveDerivedMessagesToo, Action<TMessage> action) {
        if (token == null) {
            throw new ArgumentNullException(nameof(token));
        }
        RegisterCore(recipient, token, receiveDerivedMessagesToo, action);
    }
    /// <summary>
    /// A send without a token reaches every matching entry, whatever token it was registered with.
    /// </summary>
    public void Send<TMessage>(TMessage message) {
        SendCore(message, null, GetMessageBehaviorsForSend<TMessage>());
    }
    /// <summary>
    /// Delivers only to entries whose recipient is a TTarget, ignoring tokens.
    /// </summary>
    public void Send<TMessage, TTarget>(TMessage message) {
        SendCore<TMessage, TTarget>(message, GetMessageBehaviorsForSend<TMessage>());
    }
    public void Send<TMessage>(TMessage message, object token) {
        if (token == null) {
            throw new ArgumentNullException(nameof(token));
        }
        SendCore(message, token, GetMessageBehaviorsForSend<TMessage>());
    }
    public void Unregister(object recipient) {
        UnregisterCore(recipient, GetMessageBehaviorsForUnregister());
    }
    /// <summary>
    /// Removes the recipient's registrations for exactly TMessage, whatever their token or handler.
    /// </summary>
    public void Unregister<TMessage>(object recipient) {
        UnregisterCore(recipient, null, null, GetMessageBehaviorsForUnregister<TMessage>());
    }
    public void Unregister<TMessage>(object recipient, object token) {
        if (token == null) {
            throw new ArgumentNullException(nameof(token));
        }
        UnregisterCore<TMessage>(recipient, token, null, GetMessageBehaviorsForUnregister<TMessage>());
    }
    public void Unregister<TMessage>(object recipient, Action<TMessage> action) {
        if (action == null) {
            throw new ArgumentNullException(nameof(action));
        }
        UnregisterCore(recipient, null, action, GetMessageBehaviorsForUnregister<TMessage>());
    }
    public void Unregister<TMessage>(object recipient, object token, Action<TMessage> action) {
        if (token == null) {
            throw new ArgumentNullException(nameof(token));
        }
        if (action == null) {
            throw new ArgumentNullException(nameof(action));
        }
        UnregisterCore(recipient, token, action, GetMessageBehaviorsForUnregister<TMessage>());
    }
    private void RegisterCore<TMessage>(object recipient, object token, bool receiveDerivedMessagesToo, Action<TMessage> action) {
        if (recipient == null) {
            throw new ArgumentNullException(nameof(recipient));
        }
        if (action == null) {
            throw new ArgumentNullException(nameof(action));
        }
        // The flag chooses which list, and therefore which type-matching rule, the entry uses.
        var recipients = receiveDerivedMessagesToo ? recipientsOfDerivedClasses : recipientsStrict;
        lock (this) {
            recipients.Add(new MessageBehavior<TMessage>(recipient, token, action));
        }
        CleanupAsync();
    }
    private void SendCore<TMessage, TTarget>(TMessage message, IEnumerable<IMessageBehavior<TMessage>> recipients) {
        // The snapshot was already taken when the arguments were evaluated, so handlers run
        // outside the lock and may register or unregister during the loop.
        CleanupAsync();
        foreach (var behavior in recipients) {
            if (behavior.Target is TTarget) {
                // Action is null for entries whose handler target was collected, so they are
                // skipped.
                behavior.Action?.Invoke(message);
            }
        }
    }
    private void SendCore<TMessage>(TMessage message, object token, IEnumerable<IMessageBehavior<TMessage>> recipients) {
        CleanupAsync();
        foreach (var behavior in recipients) {
            var doSend = true;
            if (token != null) {
                // 限制为指定标记。
                doSend = Equals(token, behavior.Token);
            }
            if (doSend) {
                behavior.Action?.Invoke(message);
            }
        }
    }
    private void UnregisterCore(object recipient, IEnumerable<IMessageBehavior> recipients) {
        if (recipient == null) {
            throw new ArgumentNullException(nameof(recipient));
        }
        CleanupAsync();
        foreach (var behavior in recipients) {
            // Equals uses the recipient's own equality, so an equal but distinct object also
            // matches.
            if (Equals(recipient, behavior.Target)) {
                behavior.MarkForDeletion();
            }
        }
    }
    private void UnregisterCore<TMessage>(object recipient, object token, Action<TMessage> action, IEnumerable<IMessageBehavior<TMessage>> behaviors) {
        if (recipient == null) {
            throw new ArgumentNullException(nameof(recipient));
        }
        CleanupAsync();
        foreach (var behavior in behaviors) {
            if (Equals(recipient, behavior.Target)) {
                // A null action or null token acts as a wildcard; a given delegate matches by
                // delegate equality, that is, the same method and target.
                if (action == null || action == behavior.Action) {
                    if (token == null || Equals(token, behavior.Token)) {
                        behavior.MarkForDeletion();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Strict entries must be exactly MessageBehavior&lt;TMessage&gt;; derived-list entries match
    /// through IMessageBehavior&lt;in TMessage&gt;, so an entry registered for Message also
    /// receives a NotificationMessage.
    /// </summary>
    private IEnumerable<IMessageBehavior<TMessage>> GetMessageBehaviorsForSend<TMessage>() {
        lock (this) {
            return
                Enumerable.ToArray(
                Enumerable.Concat(
                Enumerable.OfType<MessageBehavior<TMessage>>(recipientsStrict),
                Enumerable.OfType<IMessageBehavior<TMessage>>(recipientsOfDerivedClasses)));
        }
    }
    private IEnumerable<IMessageBehavior> GetMessageBehaviorsForUnregister() {
        lock (this) {
            return Enumerable.ToArray(
                Enumerable.Concat(
                recipientsStrict,
                recipientsOfDerivedClasses));
        }
    }
    /// <summary>
    /// Unlike sending, both lists are filtered by exact type here, so an entry registered for a
    /// base type is not matched when TMessage is a derived type.
    /// </summary>
    private IEnumerable<IMessageBehavior<TMessage>> GetMessageBehaviorsForUnregister<TMessage>() {
        lock (this) {
            return
                Enumerable.ToArray(
                Enumerable.Concat(
                Enumerable.OfType<MessageBehavior<TMessage>>(recipientsStrict),
                Enumerable.OfType<MessageBehavior<TMessage>>(recipientsOfDerivedClasses)));
        }
    }
    /// <summary>
    /// Runs on the thread pool without being awaited. It removes only entries whose IsAlive is
    /// already false, so collected recipients stay in the lists until a send or unregister reads
    /// their Target or Action.
    /// </summary>
    private void CleanupAsync() {
        Task.Run(() => {
            lock (this) {
                recipientsStrict.RemoveAll(behavior => !behavior.IsAlive);
                recipientsOfDerivedClasses.RemoveAll(behavior => !behavior.IsAlive);
            }
        });
    }
}

#nullable restore
