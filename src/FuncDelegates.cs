/*
 * Declares generic delegates for methods taking zero to four arguments. Unlike System.Func, the
 * return type comes first in the type-argument list.
 */
namespace CALBETEC.Mercury.Common
{
    public delegate TRet Func<TRet>();

    public delegate TRet Func<TRet, TArg1>(TArg1 arg1);

    public delegate TRet Func<TRet, TArg1, TArg2>(TArg1 arg1, TArg2 arg2);

    public delegate TRet Func<TRet, TArg1, TArg2, TArg3>(TArg1 arg1, TArg2 arg2, TArg3 arg3);

    public delegate TRet Func<TRet, TArg1, TArg2, TArg3, TArg4>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4);
}
