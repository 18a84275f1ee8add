using System;
using System.IO;
using UnityEngine;

// Starts the piano screen and turns typed commands (one a line, from standard input or the file
// named as the argument) into the input NGUI and the keyboard would deliver.
public static class Program {
    public static void Main(string[] args) {
        Scene scene = new Scene();
        scene.Start();
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        string line;
        while (!Engine.quitting && (line = input.ReadLine()) != null) {
            if (line.Trim().Length > 0) { Console.Write(scene.Do(line)); }
        }
    }
}
