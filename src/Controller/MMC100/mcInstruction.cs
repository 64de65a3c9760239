/*
 * Keeps a list of command definitions and a history of distinct command strings. The XML-file
 * constructor loads a document whose root is commands and turns each command child into an
 * mcCommand. updateHistory appends a string only if it is not already present, and getCommand
 * looks a definition up by its code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace SELNOVIA.Controller.MMC100
{
    public class mcInstruction
    {
        List<mcCommand> _Commands;

        ObservableCollection<string> _History;

        public List<mcCommand> Commands
        {
            get
            {
                return _Commands;
            }
            set
            {
                _Commands = value;
            }
        }

        public ObservableCollection<string> History
        {
            get
            {
                return _History;
            }
            set
            {
                _History = value;
            }
        }

        public mcInstruction()
        {
            _Commands = new List<mcCommand>();
            _History = new ObservableCollection<string>();
        }

        public mcInstruction(string xmlFile)
        {
            _History = new ObservableCollection<string>();

            XDocument xdCommands = XDocument.Load(xmlFile);
            // Element returns null when the root is not named commands, so the file must use that
            // root name for GetCommands to receive an element.
            Commands = GetCommands(xdCommands.Element("commands"));
        }



        List<mcCommand> GetCommands(XElement element)
        {
            

            // Each command element must carry all four attributes: a missing one makes Attribute
            // return null, reading Value then throws, and the whole load stops.
            return element.Elements("command").Select(command => new mcCommand()
                {
                    Cmd = command.Attribute("cmd").Value,
                    Name = command.Attribute("name").Value,
                    Description = command.Attribute("description").Value,
                    Example = command.Attribute("example").Value
                }
                ).ToList();
            

        }


        public void updateHistory(string cmd)
        {
            // The comparison is ordinal and case-sensitive, so "ab" and "AB" are both kept; the
            // scan visits every entry even after a match.
            bool exist = false;

            foreach (string s in History)
            {
                if (s == cmd)
                {
                    exist = true;
                }
            }

            if (!exist)
            {
                History.Add(cmd);
            }

        }

        public mcCommand getCommand(string cmd)
        {
            // The loop does not stop at a match, so with duplicate codes the last definition in
            // the list is returned; null means no definition has that code.
            mcCommand command = null;

            foreach (mcCommand mc in Commands)
            {
                if (mc.Cmd == cmd)
                {
                    command = mc;
                }
            }

            return command;
        }

    }
}
