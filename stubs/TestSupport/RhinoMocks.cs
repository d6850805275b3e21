// Stand-in for the Rhino Mocks 3.5 record/replay mocking library (namespaces Rhino.Mocks and
// Rhino.Mocks.Constraints), limited to what the tests call. Proxies are made by Castle DynamicProxy.
// Every mock is strict: a call in replay that no expectation accepts throws at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Castle.DynamicProxy;
using Rhino.Mocks.Constraints;

namespace Rhino.Mocks
{
    /// <summary>A mock got a call it did not expect, or an expected call never came.</summary>
    public class ExpectationViolationException : Exception
    {
        public ExpectationViolationException(string message)
            : base(message)
        {
        }
    }

    /// <summary>Creates strict mocks and switches them all between record and replay.</summary>
    public class MockRepository
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();
        private readonly List<MockState> _mocks = new List<MockState>();

        /// <summary>The first violation seen in replay; VerifyAll throws it again even if the code caught it.</summary>
        internal ExpectationViolationException Violation;

        /// <summary>A strict mock of an interface, or a subclass of a class (only virtual members are mocked).</summary>
        public T CreateMock<T>()
        {
            // Rhino Mocks' CreateMock also takes constructor arguments for the mocked class, but
            // this stub takes none, so a class proxy is always built through a parameterless
            // constructor.
            var state = new MockState(typeof(T), this);
            _mocks.Add(state);
            object proxy;
            if (typeof(T).IsInterface)
            {
                proxy = Generator.CreateInterfaceProxyWithoutTarget(typeof(T), state);
            }
            else
            {
                proxy = Generator.CreateClassProxy(typeof(T), state);
                GC.SuppressFinalize(proxy);
            }
            state.Constructed = true;
            return (T)proxy;
        }

        public void ReplayAll()
        {
            foreach (MockState mock in _mocks)
            {
                mock.Replay();
            }
            Expectation.Last = null;
        }

        public void BackToRecordAll()
        {
            foreach (MockState mock in _mocks)
            {
                mock.BackToRecord();
            }
            Violation = null;
            Expectation.Last = null;
        }

        /// <summary>Throws when a violation happened in replay or an expectation got fewer calls than required.</summary>
        public void VerifyAll()
        {
            if (Violation != null)
            {
                throw Violation;
            }
            var unmet = _mocks.SelectMany(m => m.Expectations).Where(e => e.Count < e.Min).ToList();
            if (unmet.Count > 0)
            {
                throw new ExpectationViolationException(string.Join(Environment.NewLine,
                    unmet.Select(e => e + " Expected #" + e.Min + ", Actual #" + e.Count + ".")));
            }
        }
    }

    /// <summary>The options of one recorded expectation.</summary>
    public interface IMethodOptions<T>
    {
        IMethodOptions<T> Return(T value);
        IMethodOptions<T> Throw(Exception exception);

        /// <summary>Runs the delegate instead; its signature must be the method's.</summary>
        IMethodOptions<T> Do(Delegate action);

        IMethodOptions<T> IgnoreArguments();

        /// <summary>One constraint per argument replaces the argument comparison.</summary>
        IMethodOptions<T> Constraints(params AbstractConstraint[] constraints);

        /// <summary>Turns a read/write property into a plain stored value instead of an expectation.</summary>
        IMethodOptions<T> PropertyBehavior();

        IRepeat<T> Repeat { get; }
    }

    public interface IRepeat<T>
    {
        IMethodOptions<T> Times(int count);
        IMethodOptions<T> AtLeastOnce();
    }

    public static class Expect
    {
        /// <summary>The options of the call just recorded (the argument is that call's result, unused).</summary>
        public static IMethodOptions<T> Call<T>(T ignored)
        {
            Expectation last = Expectation.Last;
            if (last == null || Expectation.LastTaken)
            {
                throw new InvalidOperationException("Invalid call, the last call has been used or no call has been made "
                    + "(make sure that you are calling a virtual member).");
            }
            Expectation.LastTaken = true;
            return new MethodOptions<T>(last);
        }
    }

    /// <summary>The options of the last call recorded on any mock (of this thread).</summary>
    public static class LastCall
    {
        public static IMethodOptions<object> IgnoreArguments()
        {
            return Options().IgnoreArguments();
        }

        public static IMethodOptions<object> Do(Delegate action)
        {
            return Options().Do(action);
        }

        public static IMethodOptions<object> Throw(Exception exception)
        {
            return Options().Throw(exception);
        }

        public static IMethodOptions<object> PropertyBehavior()
        {
            return Options().PropertyBehavior();
        }

        private static IMethodOptions<object> Options()
        {
            if (Expectation.Last == null)
            {
                throw new InvalidOperationException("No call has been recorded on a mock.");
            }
            return new MethodOptions<object>(Expectation.Last);
        }
    }

    internal class MethodOptions<T> : IMethodOptions<T>, IRepeat<T>
    {
        private readonly Expectation _expectation;

        public MethodOptions(Expectation expectation)
        {
            _expectation = expectation;
        }

        public IRepeat<T> Repeat
        {
            get { return this; }
        }

        public IMethodOptions<T> Return(T value)
        {
            Type type = _expectation.Method.ReturnType;
            if (type == typeof(void) || (value == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null
                                                       : !type.IsInstanceOfType(value)))
            {
                throw new InvalidOperationException("The return value does not fit " + _expectation.Method.Name + ".");
            }
            _expectation.ReturnValue = value;
            _expectation.HasAction = true;
            return this;
        }

        public IMethodOptions<T> Throw(Exception exception)
        {
            _expectation.Exception = exception;
            _expectation.HasAction = true;
            return this;
        }

        public IMethodOptions<T> Do(Delegate action)
        {
            MethodInfo invoke = action.GetType().GetMethod("Invoke");
            Type[] wanted = _expectation.Method.GetParameters().Select(p => p.ParameterType).ToArray();
            if (!invoke.GetParameters().Select(p => p.ParameterType).SequenceEqual(wanted)
                || !_expectation.Method.ReturnType.IsAssignableFrom(invoke.ReturnType))
            {
                throw new InvalidOperationException("Callback arguments didn't match the method arguments");
            }
            _expectation.Callback = action;
            _expectation.HasAction = true;
            return this;
        }

        public IMethodOptions<T> IgnoreArguments()
        {
            _expectation.IgnoreArguments = true;
            return this;
        }

        public IMethodOptions<T> Constraints(params AbstractConstraint[] constraints)
        {
            if (constraints.Length != _expectation.Arguments.Length)
            {
                throw new InvalidOperationException("The number of constraints is not the same as the number of the method's parameters.");
            }
            _expectation.Constraints = constraints;
            return this;
        }

        public IMethodOptions<T> PropertyBehavior()
        {
            string name = MockState.PropertyName(_expectation.Method);
            PropertyInfo property = name == null ? null : _expectation.Method.DeclaringType.GetProperty(name);
            if (property == null || !property.CanRead || !property.CanWrite)
            {
                throw new InvalidOperationException("PropertyBehavior needs a property with a getter and a setter.");
            }
            _expectation.HasAction = true;
            _expectation.Mock.UseStoredValue(_expectation, name);
            return this;
        }

        public IMethodOptions<T> Times(int count)
        {
            _expectation.Min = count;
            _expectation.Max = count;
            return this;
        }

        public IMethodOptions<T> AtLeastOnce()
        {
            _expectation.Min = 1;
            _expectation.Max = int.MaxValue;
            return this;
        }
    }

    /// <summary>One recorded call: what it matches, how often, and what it does.</summary>
    internal class Expectation
    {
        [ThreadStatic]
        public static Expectation Last;

        /// <summary>True once Expect.Call took Last, so a second Expect.Call without a new call fails.</summary>
        [ThreadStatic]
        public static bool LastTaken;

        public readonly MockState Mock;
        public readonly MethodInfo Method;
        public readonly object[] Arguments;
        public bool IgnoreArguments;
        public AbstractConstraint[] Constraints;
        public int Min = 1;
        public int Max = 1;
        public int Count;
        public bool HasAction;
        public object ReturnValue;
        public Exception Exception;
        public Delegate Callback;

        public Expectation(MockState mock, MethodInfo method, object[] arguments)
        {
            Mock = mock;
            Method = method;
            Arguments = arguments;
        }

        public bool Matches(object[] arguments)
        {
            if (IgnoreArguments)
            {
                return true;
            }
            if (Constraints != null)
            {
                return Constraints.Select((c, i) => c.Eval(arguments[i])).All(ok => ok);
            }
            ParameterInfo[] parameters = Method.GetParameters();
            return parameters.All(p => p.IsOut || ArgsEqual(Arguments[p.Position], arguments[p.Position]));
        }

        /// <summary>Equals, except that collections are compared element by element (mocks equal only themselves).</summary>
        public static bool ArgsEqual(object expected, object actual)
        {
            if (expected == null || actual == null)
            {
                return expected == actual;
            }
            var expectedItems = expected as ICollection;
            var actualItems = actual as ICollection;
            if (expectedItems != null && actualItems != null)
            {
                return expectedItems.Count == actualItems.Count
                    && expectedItems.Cast<object>().Zip(actualItems.Cast<object>(), ArgsEqual).All(ok => ok);
            }
            return expected.Equals(actual);
        }

        /// <summary>Performs the recorded action for a call in replay.</summary>
        public object Perform(IInvocation invocation)
        {
            if (Exception != null)
            {
                throw Exception;
            }
            if (Callback == null)
            {
                return ReturnValue ?? MockState.DefaultOf(Method.ReturnType);
            }
            object[] arguments = invocation.Arguments;
            object result;
            try
            {
                result = Callback.DynamicInvoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            foreach (ParameterInfo parameter in Method.GetParameters().Where(p => p.ParameterType.IsByRef))
            {
                invocation.SetArgumentValue(parameter.Position, arguments[parameter.Position]);
            }
            return result;
        }

        public override string ToString()
        {
            string arguments = IgnoreArguments ? "any arguments"
                : Constraints != null ? string.Join(", ", Constraints.Select(c => c.Message))
                : MockState.Format(Arguments);
            return Method.DeclaringType.Name + "." + Method.Name + "(" + arguments + ");";
        }
    }

    /// <summary>The interceptor behind one mock: its mode, its expectations and its stored property values.</summary>
    internal class MockState : IInterceptor
    {
        public readonly List<Expectation> Expectations = new List<Expectation>();
        public bool Constructed;
        private readonly Type _type;
        private readonly MockRepository _repository;
        private readonly Dictionary<string, object> _storedValues = new Dictionary<string, object>();
        private bool _replaying;
        private Expectation _lastRecorded;

        public MockState(Type type, MockRepository repository)
        {
            _type = type;
            _repository = repository;
        }

        public void Intercept(IInvocation invocation)
        {
            MethodInfo method = invocation.Method;
            string property = PropertyName(method);
            if (method.GetBaseDefinition().DeclaringType == typeof(object))
            {
                InterceptObjectMethod(invocation);
            }
            else if (!Constructed)
            {
                // Calls made by the mocked class's own constructor run its real code.
                if (method.IsAbstract)
                {
                    invocation.ReturnValue = DefaultOf(method.ReturnType);
                }
                else
                {
                    invocation.Proceed();
                }
            }
            else if (property != null && _storedValues.ContainsKey(property))
            {
                if (method.ReturnType == typeof(void))
                {
                    _storedValues[property] = invocation.Arguments[invocation.Arguments.Length - 1];
                }
                else
                {
                    invocation.ReturnValue = _storedValues[property] ?? DefaultOf(method.ReturnType);
                }
            }
            else if (_replaying)
            {
                invocation.ReturnValue = Replay(invocation);
            }
            else
            {
                Record(invocation);
            }
        }

        public void Replay()
        {
            CheckLastRecorded();
            _replaying = true;
        }

        public void BackToRecord()
        {
            Expectations.Clear();
            _storedValues.Clear();
            _lastRecorded = null;
            _replaying = false;
        }

        /// <summary>Drops the expectation; the property then keeps whatever is written to it.</summary>
        public void UseStoredValue(Expectation expectation, string property)
        {
            Expectations.Remove(expectation);
            _storedValues[property] = null;
        }

        public static string PropertyName(MethodInfo method)
        {
            bool accessor = method.IsSpecialName && (method.Name.StartsWith("get_") || method.Name.StartsWith("set_"));
            return accessor ? method.Name.Substring(4) : null;
        }

        public static object DefaultOf(Type type)
        {
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }

        public static string Format(object[] arguments)
        {
            return string.Join(", ", arguments.Select(a => a == null ? "null" : a is string ? "\"" + a + "\"" : a.ToString()));
        }

        private void Record(IInvocation invocation)
        {
            CheckLastRecorded();
            var expectation = new Expectation(this, invocation.Method, (object[])invocation.Arguments.Clone());
            Expectations.Add(expectation);
            _lastRecorded = expectation;
            Expectation.Last = expectation;
            Expectation.LastTaken = false;
            invocation.ReturnValue = DefaultOf(invocation.Method.ReturnType);
        }

        private void CheckLastRecorded()
        {
            if (_lastRecorded != null && !_lastRecorded.HasAction && _lastRecorded.Method.ReturnType != typeof(void))
            {
                throw new InvalidOperationException("Previous method '" + _lastRecorded
                    + "' requires a return value or an exception to throw.");
            }
        }

        private object Replay(IInvocation invocation)
        {
            var candidates = Expectations
                .Where(e => e.Method == invocation.Method && e.Matches(invocation.Arguments)).ToList();
            Expectation chosen = candidates.FirstOrDefault(e => e.Count < e.Min)
                ?? candidates.FirstOrDefault(e => e.Count < e.Max);
            if (chosen == null)
            {
                var violation = new ExpectationViolationException(invocation.Method.DeclaringType.Name + "."
                    + invocation.Method.Name + "(" + Format(invocation.Arguments) + "); Expected #"
                    + candidates.Sum(e => (long)e.Max) + ", Actual #" + (candidates.Sum(e => e.Count) + 1) + ".");
                if (_repository.Violation == null)
                {
                    _repository.Violation = violation;
                }
                throw violation;
            }
            chosen.Count++;
            return chosen.Perform(invocation);
        }

        private void InterceptObjectMethod(IInvocation invocation)
        {
            switch (invocation.Method.Name)
            {
                case "Equals":
                    invocation.ReturnValue = ReferenceEquals(invocation.Proxy, invocation.Arguments[0]);
                    break;
                case "GetHashCode":
                    invocation.ReturnValue = RuntimeHelpers.GetHashCode(invocation.Proxy);
                    break;
                case "ToString":
                    invocation.ReturnValue = "Mock of " + _type.Name;
                    break;
                default:
                    invocation.Proceed();
                    break;
            }
        }
    }
}

namespace Rhino.Mocks.Constraints
{
    /// <summary>A test on one argument of a call.</summary>
    public abstract class AbstractConstraint
    {
        public abstract bool Eval(object obj);

        public abstract string Message { get; }
    }

    public static class Is
    {
        public static AbstractConstraint NotNull()
        {
            return new PredicateConstraint(o => o != null, "not equal to null");
        }

        /// <summary>Equal as arguments are compared: Equals, collections element by element.</summary>
        public static AbstractConstraint Equal(object value)
        {
            return new PredicateConstraint(o => Expectation.ArgsEqual(value, o), "equal to " + MockState.Format(new[] { value }));
        }

        private class PredicateConstraint : AbstractConstraint
        {
            private readonly Func<object, bool> _test;
            private readonly string _message;

            public PredicateConstraint(Func<object, bool> test, string message)
            {
                _test = test;
                _message = message;
            }

            public override string Message
            {
                get { return _message; }
            }

            public override bool Eval(object obj)
            {
                return _test(obj);
            }
        }
    }
}
