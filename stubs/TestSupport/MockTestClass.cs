// Stand-in for the maker's test base class for Rhino Mocks fixtures (AlraLio.Utility.Rhino.MockTestClass):
// a fresh MockRepository before every test, and replay / run / verify around a test body.
using System;
using NUnit.Framework;
using Rhino.Mocks;
using Rhino.Mocks.Constraints;

namespace AlraLio.Utility.Rhino
{
    public abstract class MockTestClass
    {
        protected MockRepository Mocks { get; private set; }

        /// <summary>Creates the repository, then lets the fixture build its mocks. Nothing is verified at tear-down.</summary>
        [SetUp]
        public void SetUpMocks()
        {
            Mocks = new MockRepository();
            SetupImpl();
        }

        protected abstract void SetupImpl();

        /// <summary>Replays all mocks and runs the body; verifies only when the body returns normally.</summary>
        protected void ReplayAndVerify(Action body)
        {
            Mocks.ReplayAll();
            body();
            Mocks.VerifyAll();
        }

        /// <summary>Rhino's Expect, nested so that fixtures reach it whatever they import.</summary>
        protected static class Expect
        {
            public static IMethodOptions<T> Call<T>(T ignored)
            {
                return global::Rhino.Mocks.Expect.Call(ignored);
            }
        }

        /// <summary>Rhino's constraints, nested so that they win over NUnit's Is.</summary>
        protected static class Is
        {
            public static AbstractConstraint NotNull()
            {
                return global::Rhino.Mocks.Constraints.Is.NotNull();
            }

            public static AbstractConstraint Equal(object value)
            {
                return global::Rhino.Mocks.Constraints.Is.Equal(value);
            }
        }
    }
}
