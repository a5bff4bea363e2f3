/*
 * Every method has an empty body, so the registration calls made by Singleton have no effect.
 */
using System;

public static class SingletonClassCollection {
    public static void release() { }
    public static void regist( Type type ) { }
    public static void unregist( Type type ) { }
    public static void dump() { }
    public static void registConstraintType( Type type ) { }
}
