// The data classes name BaseData, their interfaces and attributes without a using line.
global using LansaLix.SharedDataLoader;
