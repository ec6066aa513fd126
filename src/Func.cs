using System;

namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Delegate provider methods
    /// </summary>
    public static class Func
    {
        /// <summary>
        /// Curries the specified function in a closure.
        /// <example>
        /// Closure sortByDescription = Func.Curry<IEnumerable<Product>, IEnumerable<Product>>(
        ///     products => products.OrderBy(product => product.Description),
        ///     products);
        /// 
        /// Contract.Assert(sortByDescription.Invoke.Length == 0);
        /// 
        /// IEnumerable<Product> orderedProducts = sortByDescription.Invoke();
        /// </example>
        /// </summary>
        /// <param name="work">The work.</param>
        /// <param name="arg1">The argument1.</param>
        /// <returns>Closure</returns>
        public static Func<TRet> Curry<TRet, TArg1>(this Func<TRet, TArg1> work, TArg1 arg1)
        {
            // The argument is captured when Curry is called, so later reassigning the caller's
            // variable does not change what the closure passes. The work itself runs again on
            // every invoke and its result is not cached. A null work is only noticed on the first
            // invoke, as a NullReferenceException.
            return (() => work(arg1));
        }

        /// <summary>
        /// Curries the specified function in a closure.
        /// <example>
        /// Closure orderProducts = Func.Curry<IEnumerable<Product>, IEnumerable<Product>, int>(
        ///     (products, priceLimit) => from product in products
        ///                               where product.Price >= priceLimit
        ///                               select product,
        ///     products,
        ///     50);
        /// 
        /// Contract.Assert(orderProducts.Invoke.Length == 0);
        /// 
        /// IEnumerable<Product> orderedProducts = orderProducts.Invoke();
        /// </example>
        /// </summary>
        /// <param name="work">The work.</param>
        /// <param name="arg1">The argument1.</param>
        /// <param name="arg2">The argument2.</param>
        /// <returns>Closure</returns>
        public static Func<TRet> Curry<TRet, TArg1, TArg2>(this Func<TRet, TArg1, TArg2> work, TArg1 arg1, TArg2 arg2)
        {
            // Both arguments are evaluated once, here, and passed unchanged on every invoke.
            // Mutations made to a captured reference-type argument between invokes are still seen
            // by the work.
            return (() => work(arg1, arg2));
        }

        /// <summary>
        /// Curries the specified function in a closure.
        /// <example>
        /// Closure orderProducts = Func.Curry<IEnumerable<Product>, IEnumerable<Product>, int, int>(
        ///     (products, priceLowLimit, priceHighLimit) => from product in products
        ///                                                  where product.Price >= priceLowLimit && 
        ///                                                        product.Price <= priceHighLimit
        ///                                                  select product,
        ///     products,
        ///     50,
        ///     100);
        /// 
        /// Contract.Assert(orderProducts.Invoke.Length == 0);
        /// 
        /// IEnumerable<Product> orderedProducts = orderProducts.Invoke();
        /// </example>
        /// </summary>
        /// <param name="work">The work.</param>
        /// <param name="arg1">The argument1.</param>
        /// <param name="arg2">The argument2.</param>
        /// <param name="arg3">The argument3.</param>
        /// <returns>Closure</returns>
        public static Func<TRet> Curry<TRet, TArg1, TArg2, TArg3>(this Func<TRet, TArg1, TArg2, TArg3> work, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            // Same capture rule as the smaller overloads. Each call builds a new delegate, so two
            // closures over equal arguments are distinct objects.
            return (() => work(arg1, arg2, arg3));
        }

        /// <summary>
        /// Curries the specified function in a closure.
        /// </summary>
        /// <param name="work">The work.</param>
        /// <param name="arg1">The argument1.</param>
        /// <param name="arg2">The argument2.</param>
        /// <param name="arg3">The argument3.</param>
        /// <param name="arg4">The argument4.</param>
        /// <returns>Closure</returns>
        public static Func<TRet> Curry<TRet, TArg1, TArg2, TArg3, TArg4>(this Func<TRet, TArg1, TArg2, TArg3, TArg4> work, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
        {
            // This is the largest arity offered. Binding more values means packing them into one
            // argument or nesting these closures.
            return (() => work(arg1, arg2, arg3, arg4));
        }
    }
}
