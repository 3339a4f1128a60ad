// Stands in for caspol.exe, the .NET Framework Code Access Security Policy tool. Keeps the machine
// policy (-m) in CONFIG/security.config beside this program and the user policy (-u, the default) in
// <ApplicationData>/Microsoft/CLR Security Config/<this folder's name>/security.config, and carries
// out -cg, -ag (membership -allcode, -url, -zone, -strong -file), -rg and -lg with -n, -d and -q.
// Like caspol it prints a banner line and a blank line first, "Success" when done, and on failure an
// "ERROR: ..." line with a non-zero exit code.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

/// <summary>
/// Options are read left to right: -m/-u and -q only set flags, the first other option loads that
/// level, and the document is saved once at the end, only if a command changed it. The prompt is
/// shown unless -q was given.
/// </summary>
static class CasPol
{
    static readonly string[] PermissionSets = { "FullTrust", "SkipVerification", "Execution", "Nothing", "LocalIntranet", "Internet", "Everything" };

    static int Main(string[] args)
    {
        Console.WriteLine("Code Access Security Policy tool (caspol stand-in)");
        Console.WriteLine();
        try
        {
            bool machine = false, quiet = false, changed = false;
            XDocument policy = null;
            for (int i = 0; i < args.Length; i++)
            {
                string option = args[i].ToLowerInvariant();
                if (option == "-m" || option == "-machine" || option == "-u" || option == "-user")
                {
                    machine = option.StartsWith("-m");
                    continue;
                }
                if (option == "-q" || option == "-quiet")
                {
                    quiet = true;
                    continue;
                }
                policy = policy ?? Load(machine);
                XElement root = policy.Root;
                switch (option)
                {
                    case "-lg":
                    case "-listgroups":
                        Console.WriteLine("Level = " + (machine ? "Machine" : "User") + Environment.NewLine + Environment.NewLine + "Code Groups:" + Environment.NewLine);
                        List(root, "1.", "");
                        Console.WriteLine();
                        break;
                    case "-rg":
                    case "-remgroup":
                        XElement removed = Find(root, Arg(args, ++i));
                        if (removed == root)
                            throw new InvalidOperationException("The root code group cannot be removed");
                        removed.Remove();
                        changed = true;
                        break;
                    case "-ag":
                    case "-addgroup":
                        XElement parent = Find(root, Arg(args, ++i));
                        XElement added = new XElement("CodeGroup", new XAttribute("Membership", Membership(args, ref i) ?? throw new ArgumentException("A membership condition is missing")));
                        added.SetAttributeValue("PermissionSetName", PermissionSet(Arg(args, ++i)));
                        Flags(added, args, ref i);
                        parent.Add(added);
                        changed = true;
                        break;
                    case "-cg":
                    case "-chggroup":
                        XElement group = Find(root, Arg(args, ++i));
                        string membership = Membership(args, ref i);
                        if (membership != null)
                            group.SetAttributeValue("Membership", membership);
                        if (i + 1 < args.Length && !args[i + 1].StartsWith("-"))
                            group.SetAttributeValue("PermissionSetName", PermissionSet(args[++i]));
                        Flags(group, args, ref i);
                        changed = true;
                        break;
                    default:
                        throw new ArgumentException("Unknown option: " + args[i]);
                }
            }
            if (changed)
            {
                if (!quiet)
                {
                    Console.Write("The operation you are performing will alter security policy." + Environment.NewLine + "Are you sure you want to perform this operation? (yes/no) ");
                    string answer = (Console.ReadLine() ?? "").Trim().ToLowerInvariant();
                    if (answer != "yes" && answer != "y")
                    {
                        Console.WriteLine("Policy change aborted");
                        return 0;
                    }
                }
                string file = PolicyFile(machine);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                policy.Save(file);
            }
            Console.WriteLine("Success");
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine("ERROR: " + e.Message);
            return -1;
        }
    }

    static string PolicyFile(bool machine)
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        return machine
            ? Path.Combine(folder, "CONFIG", "security.config")
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "CLR Security Config", Path.GetFileName(folder), "security.config");
    }

    // A level that was never changed holds the default policy: the user level grants all code
    // FullTrust; the machine level grants nothing but FullTrust to the My Computer zone.
    static XDocument Load(bool machine)
    {
        string file = PolicyFile(machine);
        if (File.Exists(file))
            return XDocument.Load(file);
        // Real caspol's default machine policy also places LocalIntranet_Zone, Internet_Zone,
        // Restricted_Zone and Trusted_Zone under All_Code. This stub creates only
        // My_Computer_Zone, so -lg lists fewer groups and a label such as 1.2. is unknown here.
        XElement root = Group("All_Code", "All code", machine ? "Nothing" : "FullTrust");
        if (machine)
            root.Add(Group("My_Computer_Zone", "Zone - MyComputer", "FullTrust"));
        return new XDocument(root);
    }

    static XElement Group(string name, string membership, string permissionSet)
    {
        return new XElement("CodeGroup", new XAttribute("Name", name), new XAttribute("Membership", membership), new XAttribute("PermissionSetName", permissionSet));
    }

    static string Arg(string[] args, int i)
    {
        if (i >= args.Length)
            throw new ArgumentException("Not enough arguments after " + args[args.Length - 1]);
        return args[i];
    }

    // Labels ("1.", "1.2.") count children from 1; anything not starting with a digit is a name.
    static XElement Find(XElement root, string labelOrName)
    {
        XElement found = char.IsDigit(labelOrName[0])
            ? labelOrName.TrimEnd('.').Split('.').Skip(1).Aggregate(root, (g, n) => g?.Elements().ElementAtOrDefault(int.Parse(n) - 1))
            : root.DescendantsAndSelf().FirstOrDefault(g => (string)g.Attribute("Name") == labelOrName);
        return found ?? throw new ArgumentException("Unknown code group label or name: " + labelOrName);
    }

    static string PermissionSet(string name)
    {
        if (!PermissionSets.Contains(name))
            throw new ArgumentException("Unknown permission set: " + name);
        return name;
    }

    // Reads the membership condition that follows args[i], if any, and moves i past it.
    static string Membership(string[] args, ref int i)
    {
        switch (i + 1 < args.Length ? args[i + 1].ToLowerInvariant() : "")
        {
            case "-allcode":
                i++;
                return "All code";
            case "-url":
                i += 2;
                return "Url - " + Arg(args, i);
            case "-zone":
                i += 2;
                return "Zone - " + Arg(args, i);
            case "-strong":
                if (Arg(args, i + 2) != "-file")
                    throw new ArgumentException("-strong needs -file <assembly> {<name>|-noname} {<version>|-noversion}");
                string path = Arg(args, i + 3), name = Arg(args, i + 4), version = Arg(args, i + 5);
                i += 5;
                byte[] key = AssemblyName.GetAssemblyName(path).GetPublicKey();
                if (key == null || key.Length == 0)
                    throw new ArgumentException("The assembly " + path + " has no strong name");
                return "StrongName - " + BitConverter.ToString(key).Replace("-", "")
                    + (name == "-noname" ? "" : " name = " + name) + (version == "-noversion" ? "" : " version = " + version);
            default:
                return null;
        }
    }

    static void Flags(XElement group, string[] args, ref int i)
    {
        for (; i + 2 < args.Length; i += 2)
        {
            string flag = args[i + 1].ToLowerInvariant();
            if (flag == "-n" || flag == "-name")
                group.SetAttributeValue("Name", args[i + 2]);
            else if (flag == "-d" || flag == "-description")
                group.SetAttributeValue("Description", args[i + 2]);
            else
                break;
        }
    }

    static void List(XElement group, string label, string indent)
    {
        Console.WriteLine(indent + label + "  " + (string)group.Attribute("Name") + " - " + (string)group.Attribute("Membership") + ": " + (string)group.Attribute("PermissionSetName"));
        int n = 0;
        foreach (XElement child in group.Elements())
            List(child, label + ++n + ".", indent + "   ");
    }
}
