using System;
using System.IO;
using Example;

// Loads the plugin, wakes a small world, prints what the plugin changes and destroys the plugin.
using Host host = new Host(Directory.GetCurrentDirectory());
host.LoadPlugin();
host.WakeWorld();
host.Print(Console.Out);
host.StopPlugin();
