/*
 * Scans a project folder for .resx files, pulls out their image entries, and writes C# source
 * files into a folder under the obj directory so the images can be loaded from a generated base64
 * table. Execute passes the task's properties to ResxMapProcessor.ProcessResourcesFiles. That
 * method visits each .resx file and derives a dotted key prefix from its path. ProcessResxFile
 * then appends one dictionary line per image to a StringBuilder shared across all files.
 * GenerateCsFile writes the ResxMap table plus ComponentResourceManager and ResourceManager
 * classes. Their GetObject first looks up "{BaseName}.{name}" in that table and otherwise falls
 * back to the base class.
 */
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Torlerel.ResxMapGenerator.NoDependencies
{
    /// <summary>
    /// 构建任务
    /// </summary>
    public class TorlerelResxMapGeneratorTask : Task
    {
        /// <summary>
        /// 项目目录
        /// </summary>
        [Required]
        public string? ProjectDirectory { get; set; }

        /// <summary>
        /// obj目录
        /// </summary>
        [Required]
        public string? ProjectObjDirectory { get; set; }

        /// <summary>
        /// 项目名
        /// </summary>
        [Required]
        public string? ProjectName { get; set; }

        /// <summary>
        /// 执行
        /// </summary>
        public override bool Execute()
        {
            // ProcessResourcesFiles catches and logs its own exceptions, so this catch mainly sees
            // failures raised before that call, such as CleanNamespacePart throwing when
            // ProjectName is null.
            try
            {
                Log.LogMessage(MessageImportance.High, "----------------[Torlerel.ResxMapGenerator] 开始执行任务----------------");
                // Characters a C# namespace can't hold become underscores, as in the table's keys,
                // because the project name is used as a C# namespace in the generated files.
                ResxMapProcessor.ProcessResourcesFiles(Log, ProjectDirectory!, ProjectObjDirectory!, ResxMapProcessor.CleanNamespacePart(ProjectName!));
                Log.LogMessage(MessageImportance.High, "----------------[Torlerel.ResxMapGenerator] 任务完成------------------");
                return true;
            }
            catch (Exception ex)
            {
                Log.LogErrorFromException(ex);
                return false;
            }
        }
    }

    /// <summary>
    /// Static helpers with no fields. The only data carried from one .resx file to the next is the
    /// StringBuilder that ProcessResourcesFiles creates and passes down.
    /// </summary>
    internal static class ResxMapProcessor
    {
        /// <summary>
        /// 处理资源文件
        /// </summary>
        /// <param name="log">TaskLoggingHelper</param>
        /// <param name="projectDirectory">项目目录</param>
        /// <param name="objPath">OBJ目录</param>
        /// <param name="projectName">项目名</param>
        public static void ProcessResourcesFiles(TaskLoggingHelper log, string projectDirectory, string objPath, string projectName)
        {
            // Exceptions from searching, building namespaces or writing the generated files are
            // logged as MSBuild errors here and not rethrown. Execute therefore still returns true
            // after such a failure.
            try
            {
                log.LogMessage(MessageImportance.High, "[Torlerel.ResxMapGenerator] 开始处理资源文件");
                // Path.Combine joins the folder with the platform's separator, and the same applies
                // to the output file names below.
                var saveFilePath = Path.Combine(objPath, "TorlerelResxMapGenerator");
                log.LogMessage(MessageImportance.High, "[Torlerel.ResxMapGenerator] 检查输出目录:" + saveFilePath);
                if (!Directory.Exists(saveFilePath))
                    Directory.CreateDirectory(saveFilePath);

                //查找资源文件
                log.LogMessage(MessageImportance.High, "[Torlerel.ResxMapGenerator] 搜索资源目录:" + projectDirectory);
                // The search is recursive, so .resx files in every subfolder of the project folder
                // are processed, in the order GetFiles returns them.
                var files = Directory.GetFiles(projectDirectory, "*.resx", SearchOption.AllDirectories);
                // With no .resx files the method returns before GenerateCsFile, so no generated
                // file is written in this run.
                if (files.Length == 0)
                {
                    log.LogMessage(MessageImportance.High, "[Torlerel.ResxMapGenerator] 资源目录没有需要处理的资源");
                    return;
                }

                log.LogMessage(MessageImportance.High, $"[Torlerel.ResxMapGenerator] 资源目录有[{files.Length}]个资源需要处理");
                // One builder collects the lines from every file, so all images of the project end
                // up in a single ResxMap table.
                StringBuilder sb = new();
                //处理每个文件
                foreach (var item in files)
                {
                    // The prefix comes from the file's path, not from its contents. For example,
                    // project "MyApp" and file Forms\Main.resx give "MyApp.Forms.Main", and every
                    // image key from that file starts with it.
                    string resourcenamespace = GetResourceNamespace(projectDirectory, projectName, item);
                    Console.WriteLine("[Torlerel.ResxMapGenerator] 处理Resx文件: " + item);
                    log.LogMessage(MessageImportance.High, "[Torlerel.ResxMapGenerator] 处理Resx文件: " + item);
                    // n counts only the lines this file added. A file whose XML cannot be loaded
                    // reports 0, and the loop moves on to the next file.
                    var n = ProcessResxFile(log, resourcenamespace, projectDirectory, item, sb);
                    Console.WriteLine($"[Torlerel.ResxMapGenerator] 从 {item} 中提取了 {n} 个图像资源");
                    log.LogMessage(MessageImportance.High, $"[Torlerel.ResxMapGenerator] 从 {item} 中提取了 {n} 个图像资源");
                }
                // Runs once, after every file has been read. If two entries produce the same key,
                // the generated collection initializer calls Dictionary.Add twice with it, and
                // that throws when ResxMap's static field is initialized.
                GenerateCsFile(saveFilePath, projectName, sb.ToString());
            }
            catch (Exception ex)
            {
                log.LogErrorFromException(ex);
            }
        }

        /// <summary>
        /// 处理Resx文件
        /// </summary>
        /// <param name="log">TaskLoggingHelper</param>
        /// <param name="resourceNamespace">资源文件命名空间</param>
        /// <param name="projectDirectory">ResxRef文件查找目录</param>
        /// <param name="resxFile">Resx文件</param>
        /// <param name="sb">添加新行</param>
        /// <returns>提取数量</returns>
        private static int ProcessResxFile(TaskLoggingHelper log, string resourceNamespace, string projectDirectory, string resxFile, StringBuilder sb)
        {
            int result = 0;
            try
            {
                //读取basetype="System.Drawing.Bitmap"标记的节
                // e.g https://github.com/dotnet/winforms/blob/4f9960b2282cca1b552d38a7d972d35b933bcbd2/src/System.Windows.Forms/tests/UnitTests/EditResourcesTests.Helper.cs#L35
                var resourceDocument = new XmlDocument();
                // A missing or malformed file throws here. The outer catch handles it by logging
                // an error and returning 0, before any line has been appended.
                resourceDocument.Load(resxFile);
                // "//data" selects data elements at any depth in document order, not only direct
                // children of the root.
                var dataNodes = resourceDocument.SelectNodes("//data");
                if (dataNodes is null)
                    return 0;
                foreach (XmlNode data in dataNodes)
                {
                    // Entries without a name or without a type attribute are skipped, so string
                    // entries written without a type never reach the image checks.
                    var resxName = data.Attributes?["name"]?.Value;
                    if (string.IsNullOrEmpty(resxName))
                        continue;
                    var resxType = data.Attributes?["type"]?.Value;
                    if (string.IsNullOrEmpty(resxType))
                        continue;
                    // The "type" attribute holds an assembly-qualified type name, not a MIME type.
                    // A case-insensitive substring test accepts every variant listed in
                    // IsImageType's summary.
                    if (!IsImageType(resxType))
                        continue;
                    // The value text is either base64 image data or, for a file reference, a
                    // "path;type name" pair separated by semicolons.
                    var dataNode = data.SelectSingleNode("value");
                    if (dataNode is null || string.IsNullOrEmpty(dataNode.InnerText))
                        continue;
                    // Embedded base64 is stored across indented lines. The else branch below
                    // removes CR, LF and spaces so the value fits in a single-line C# string
                    // literal, which cannot hold raw line breaks.
                    var resxValue = dataNode.InnerText;
                    try
                    {
                        if (resxType.ToLower().Contains("system.resources.resxfileref"))
                        {
                            // "..\..\Resources\Copy.bmp;System.Drawing.Bitmap, System.Drawing"
                            // splits into the path and the type name. References with fewer than
                            // two parts, or whose type part is not Bitmap, are skipped without a
                            // warning.
                            var fileRefParts = dataNode.InnerText.Split(';');
                            if (fileRefParts.Length < 2 || !fileRefParts[1].ToLower().Contains("system.drawing.bitmap"))
                                continue;
                            // The referenced path is relative to the folder holding the .resx
                            // file, so it is resolved against that folder rather than the project
                            // folder.
                            string filePath = GetResxRefFilePath(projectDirectory, resxFile, fileRefParts[0]);
                            // A read failure skips only this resource, with the warning below.
                            resxValue = ConvertImageToBase64(filePath);
                        }
                        else
                            resxValue = resxValue.Replace("\r\n", "").Replace("\n", "").Replace(" ", "");
                        //存储PNG
                        string outputFileName = $"{resourceNamespace}.{resxName}.png";
                        // Each line is a collection-initializer entry indented twelve spaces to
                        // sit inside the generated dictionary. Namespace MyApp.Forms.Main and name
                        // "$this.Icon" give {"MyApp.Forms.Main.$this.Icon","<base64>"}, with both
                        // strings inserted without escaping.
                        sb.AppendLine("            {\"" + $"{resourceNamespace}.{resxName}" + $"\",\"{resxValue}\"" + "},");
                        // Counting happens only after the append, so a resource that throws is
                        // neither counted nor added.
                        result++;
                        Console.WriteLine("[Torlerel.ResxMapGenerator] 已提取: " + outputFileName);
                        log?.LogMessage(MessageImportance.High, "[Torlerel.ResxMapGenerator] 已提取: " + outputFileName);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("[Torlerel.ResxMapGenerator] 无法处理资源 '" + resxName + "': " + e.Message);
                        log?.LogWarning("[Torlerel.ResxMapGenerator] 无法处理资源 '" + resxName + "': " + e.Message);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Reached for failures outside the per-resource try, such as a malformed file.
                // Because the error is returned as 0 instead of thrown, the caller goes on with
                // the remaining files.
                Console.WriteLine("[Torlerel.ResxMapGenerator] 处理Resx文件失败: " + resxFile + ", 错误: " + ex.Message);
                log?.LogError("[Torlerel.ResxMapGenerator] 处理Resx文件失败: " + resxFile + ", 错误: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Resx:    System.Drawing.Bitmap, gdiplus Version=4.0.0.0
        /// Resx:    System.Drawing.Bitmap, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a
        /// Resx:    System.Drawing.Bitmap, PresentationCore, Version=10.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35
        /// Resx:    System.Resources.ResXFileRef, System.Windows.Forms, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089
        /// Compile: ResXFileRef, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089
        /// Compile: System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089
        /// </summary>
        /// <param name="typeName">typeName</param>
        /// <returns></returns>
        private static bool IsImageType(string typeName)
        {
            // Lowercasing with the invariant culture keeps the tests below independent of the
            // build machine's culture. Any name containing "bitmap" or "gdiplus" passes, and so
            // does every ResXFileRef whatever file it points to; ProcessResxFile narrows file
            // references to Bitmap later. The trailing comma in "system.drawing.image," stops
            // longer names such as System.Drawing.ImageConverter from matching.
            typeName = typeName.ToLowerInvariant();
            //Embedded image
            if (typeName.Contains("bitmap") ||
                typeName.Contains("system.drawing.image,") ||
                typeName.Contains("gdiplus") ||
                //Referenced image
                typeName.Contains("system.resources.resxfileref")
                )
                return true;
            return false;
        }

        /// <summary>
        /// 获取referenced image的从resx文件到ref图像资源的实际路径
        /// </summary>
        /// <param name="projectDirectory">项目路径</param>
        /// <param name="resxFilePath">Resx文件完整地址</param>
        /// <param name="resxRefPath">Resx文件存储的相对路径</param>
        /// <returns></returns>
        private static string GetResxRefFilePath(string projectDirectory, string resxFilePath, string resxRefPath)
        {
            //projectDirectory = f:\MySystem
            //resxFilePath     = f:\MySystem\Forms\Dialog\FileManager.resx
            //resxRefPath      = ../../Resources/Copy_6316.bmp
            //so?              = FilePath=Forms/Dialog，变成Forms/Dialog/../../Resources/Copy_6316.bmp，
            string FilePath = Path.GetDirectoryName(MyGetRelativePath(projectDirectory, resxFilePath)) ?? "";
            // For a .resx directly in the project folder the folder part is "", so absDirPath is
            // the project folder itself. When MyGetRelativePath returned an absolute path because
            // the roots differ, Path.Combine keeps that absolute folder.
            var absDirPath = Path.Combine(projectDirectory, FilePath);
            // Outside Windows a backslash is an ordinary file-name character, so backslashes in
            // the reference become forward slashes before combining.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                resxRefPath = resxRefPath.Replace("\\", "/");
            // GetFullPath collapses the ".." segments, turning
            // f:\MySystem\Forms\Dialog\..\..\Resources\Copy_6316.bmp into
            // f:\MySystem\Resources\Copy_6316.bmp. An absolute reference path replaces absDirPath
            // entirely.
            return Path.GetFullPath(Path.Combine(absDirPath, resxRefPath));
        }

        /// <summary>
        /// 获取资源文件命名空间
        /// </summary>
        /// <param name="projectDirectory">项目路径</param>
        /// <param name="projectName">项目名</param>
        /// <param name="resxFilePath">Resx文件路径</param>
        /// <returns></returns>
        private static string GetResourceNamespace(string projectDirectory, string projectName, string resxFilePath)
        {
            string relativePath = MyGetRelativePath(projectDirectory, resxFilePath);
            string directoryPath = Path.GetDirectoryName(relativePath) ?? "";
            // A .resx in the project folder has no folder part, so Resources.resx in project MyApp
            // yields "MyApp.Resources".
            if (string.IsNullOrEmpty(directoryPath))
                directoryPath = projectName;
            else
                directoryPath = projectName + "." + directoryPath;
            string newFileName = Path.GetFileNameWithoutExtension(relativePath);
            // Only separators are split on, so a dotted project name stays one element here and
            // keeps its dots.
            List<string> parts = new(directoryPath.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries));
            parts.Add(newFileName);
            // Each segment is cleaned separately. Folder "My Forms" and file Main.zh-CN.resx give
            // "My_Forms" and "Main.zh_CN", because GetFileNameWithoutExtension strips only ".resx"
            // and cleaning keeps dots.
            for (int i = 0; i < parts.Count; i++)
            {
                parts[i] = CleanNamespacePart(parts[i]);
            }
            // The generated managers build lookups as "{BaseName}.{name}", so ResxMap entries are
            // found only when BaseName equals this string. Keys from Main.zh-CN.resx contain
            // "Main.zh_CN.", which a BaseName ending in "Main" does not produce.
            return string.Join(".", parts);
        }

        /// <summary>
        /// RelativePath
        /// </summary>
        /// <param name="relativeTo">relativeTo</param>
        /// <param name="path">path</param>
        /// <returns></returns>
        public static string MyGetRelativePath(string relativeTo, string path)
        {
            // Nulls are rejected up front; empty strings pass through and yield zero segments.
            if (relativeTo == null)
                throw new ArgumentNullException(nameof(relativeTo));
            if (path == null)
                throw new ArgumentNullException(nameof(path));
            // When both paths are rooted on different roots, such as C:\ and D:\, no relative form
            // exists, so path comes back unchanged and absolute.
            if (Path.IsPathRooted(relativeTo) && Path.IsPathRooted(path))
            {
                if (string.Compare(Path.GetPathRoot(relativeTo), Path.GetPathRoot(path), StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return path;
                }
            }
            relativeTo = relativeTo.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // RemoveEmptyEntries drops the empty segment before a leading "/" and any doubled
            // separators, so "/home/u/app" becomes home, u, app.
            var relativeToParts = relativeTo.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            var pathParts = path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            int commonLength = 0;
            // commonLength ends as the count of leading segments that match ignoring case.
            // f:\MySystem against f:\MySystem\Forms\Dialog\FileManager.resx shares 2 segments.
            for (int i = 0; i < relativeToParts.Length && i < pathParts.Length; i++)
            {
                if (!string.Equals(relativeToParts[i], pathParts[i], StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                commonLength = i + 1;
            }
            var sb = new StringBuilder();
            // One ".." is emitted for each base segment past the shared prefix. Base f:\A\B and
            // path f:\A\C\x.resx give "..\" and then "C\x.resx".
            for (int i = commonLength; i < relativeToParts.Length; i++)
            {
                sb.Append("..");
                sb.Append(Path.DirectorySeparatorChar);
            }
            // The remaining segments are joined with no trailing separator. If path equals
            // relativeTo the result is "", and if path is an ancestor it is only ".." parts ending
            // in a separator.
            for (int i = commonLength; i < pathParts.Length; i++)
            {
                sb.Append(pathParts[i]);
                if (i < pathParts.Length - 1)
                {
                    sb.Append(Path.DirectorySeparatorChar);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 清理命名空间字符:避免Path.DirectorySeparatorChar和Path.AltDirectorySeparatorChar
        /// </summary>
        /// <param name="part"></param>
        /// <returns></returns>
        internal static string CleanNamespacePart(string part)
        {
            // Every character other than ASCII letters, digits, underscore and dot becomes one
            // underscore, so "My-App 2" becomes "My_App_2" and each non-ASCII letter is replaced
            // as well.
            return Regex.Replace(part, @"[^a-zA-Z0-9_.]", "_");
        }

        /// <summary>
        /// ConvertImageToBase64
        /// </summary>
        /// <param name="imagePath">imagePath</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private static string ConvertImageToBase64(string imagePath)
        {
            // The whole file is loaded into memory. Base64 takes 4 characters per started group of
            // 3 bytes, so a 3,000-byte image becomes 4,000 characters of generated source.
            try
            {
                var imageBytes = File.ReadAllBytes(imagePath);
                return Convert.ToBase64String(imageBytes);
            }
            catch (UnauthorizedAccessException)
            {
                throw new Exception("访问被拒绝，请确保有读取该文件的权限。");
            }
            catch (PathTooLongException)
            {
                // PathTooLongException derives from IOException, so this catch must come before
                // the IOException one, or the compiler rejects it as unreachable.
                throw new Exception("文件路径过长，路径长度不能超过248个字符。");
            }
            catch (IOException ex)
            {
                // FileNotFoundException and DirectoryNotFoundException are IOExceptions and land
                // here. ProcessResxFile logs only the new exception's Message as a warning.
                throw new Exception("读取文件时发生I/O错误: " + ex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("转换失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 生成ResxMap.cs
        /// </summary>
        /// <param name="saveFilePath">保存地址</param>
        /// <param name="projectName">项目名</param>
        private static void GenerateCsFile(string saveFilePath, string projectName, string dicString)
        {
            // The templates are raw string literals without a $ prefix, so their braces stay
            // literal. Only the {ReplaceNamespace} and {ReplaceMapDictionary} markers are swapped
            // by Replace, and text like $"{this.BaseName}.{name}" becomes interpolation only in
            // the generated code.
            string ResxMapText =
                """
                using System;
                using System.Collections.Generic;

                namespace {ReplaceNamespace}
                {
                    /// <summary>
                    /// Resx Map
                    /// </summary>
                    internal class ResxMap
                    {
                        /// <summary>
                        /// maps
                        /// </summary>
                        internal static readonly Dictionary<string, string> maps = new Dictionary<string, string>
                        {
                {ReplaceMapDictionary}
                        };

                        /// <summary>
                        /// Is Bitmap
                        /// </summary>
                        /// <param name="resourceName">resourceName</param>
                        /// <returns></returns>
                        internal static bool IsBitmap(string resourceName)
                        {
                            return maps.ContainsKey(resourceName);
                        }

                        /// <summary>
                        /// Get Bitmap Buffer
                        /// </summary>
                        /// <param name="resourceName">resourceName</param>
                        internal static byte[] GetBitmapBuffer(string resourceName)
                        {
                            return Convert.FromBase64String(maps[resourceName]);
                        }
                    }
                }
                """;
            // projectName has already passed CleanNamespacePart, and every occurrence of the
            // marker is replaced with it.
            ResxMapText = ResxMapText.Replace("{ReplaceNamespace}", projectName);
            // The collected lines go in verbatim, and with no images the dictionary is empty. A
            // collection initializer accepts the trailing comma after its last entry.
            ResxMapText = ResxMapText.Replace("{ReplaceMapDictionary}", dicString);
            // Only this file's name carries the project name; the other three use fixed names in
            // the same folder. WriteAllText overwrites any existing file.
            File.WriteAllText(Path.Combine(saveFilePath, projectName + ".ResxMap.cs"), ResxMapText, Encoding.UTF8);

            // The class reuses the full name System.ComponentModel.ComponentResourceManager. If an
            // imported type has that name too, C# binds to the one declared in the compilation,
            // with warning CS0436. The one-argument GetObject forwards with a null culture, so
            // both overloads check ResxMap first, and culture reaches only the fallback.
            string ComponentResourceManagerText =
                """
                using System.Globalization;
                using Torlerel.Drawing;
                using {ReplaceNamespace};

                namespace System.ComponentModel
                {
                    /// <summary>
                    /// ComponentResourceManager
                    /// </summary>
                    public class ComponentResourceManager : TorlerelSystem.ComponentModel.ComponentResourceManager
                    {
                        /// <summary>
                        /// ComponentResourceManager
                        /// </summary>
                        public ComponentResourceManager() { }

                        /// <summary>
                        /// ComponentResourceManager
                        /// </summary>
                        /// <param name="form">form</param>
                        public ComponentResourceManager(Type form) : base(form) { }

                        /// <summary>
                        /// GetObject
                        /// </summary>
                        /// <param name="name">name</param>
                        public override object? GetObject(string name)
                        {
                            return GetObject(name, null);
                        }

                        /// <summary>
                        /// GetObject
                        /// </summary>
                        /// <param name="name">name</param>
                        /// <param name="culture">culture</param>
                        public override object? GetObject(string name, CultureInfo? culture)
                        {
                            if ({ReplaceNamespace}.ResxMap.IsBitmap($"{this.BaseName}.{name}"))
                            {
                                var buffer = {ReplaceNamespace}.ResxMap.GetBitmapBuffer($"{this.BaseName}.{name}");
                                // GDI+ reads the stream for as long as the Bitmap lives, so it stays open.
                                MemoryStream ms = new(buffer);
                                return new System.Drawing.Bitmap(ms);
                            }
                            else
                                return base.GetObject(name, culture);
                            
                        }

                        
                    }

                }

                """;
            // Only the namespace marker occurs in this template, so one Replace is enough.
            ComponentResourceManagerText = ComponentResourceManagerText.Replace("{ReplaceNamespace}", projectName);
            // Only GetObject(name, culture) is overridden here, so a one-argument GetObject call
            // reaches the map only if the base class routes it to this overload.
            string ResourceManagerText =
                """
                using System.Reflection;
                using System.ComponentModel;
                using System.Globalization;

                namespace System.Resources
                {
                    /// <summary>
                    /// ResourceManager
                    /// </summary>
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    public class ResourceManager : TorlerelSystem.Resources.ResourceManager
                    {
                        /// <summary>
                        /// ResourceManager
                        /// </summary>
                        /// <param name="resourceSource">resourceSource</param>
                        public ResourceManager(System.Type resourceSource) : base(resourceSource) { }

                        /// <summary>
                        /// ResourceManager
                        /// </summary>
                        /// <param name="baseName">baseName</param>
                        /// <param name="assembly">assembly</param>
                        public ResourceManager(string baseName, Assembly assembly) : base(baseName, assembly) { }

                        /// <summary>
                        /// ResourceManager
                        /// </summary>
                        /// <param name="baseName">baseName</param>
                        /// <param name="assembly">assembly</param>
                        /// <param name="resourceSource">resourceSource</param>
                        public ResourceManager(string baseName, Assembly assembly, System.Type resourceSource) : base(baseName, assembly, resourceSource) { }

                        /// <summary>
                        /// GetObject
                        /// </summary>
                        /// <param name="name">name</param>
                        /// <param name="culture">culture</param>
                        /// <returns></returns>
                        public override object? GetObject(string name, CultureInfo? culture)
                        {
                            if ({ReplaceNamespace}.ResxMap.IsBitmap($"{this.BaseName}.{name}"))
                            {
                                var buffer = {ReplaceNamespace}.ResxMap.GetBitmapBuffer($"{this.BaseName}.{name}");
                                // GDI+ reads the stream for as long as the Bitmap lives, so it stays open.
                                MemoryStream ms = new(buffer);
                                return new System.Drawing.Bitmap(ms);
                            }
                            else
                                return base.GetObject(name, culture);
                            
                        }
                    }
                }
                """;
            ResourceManagerText = ResourceManagerText.Replace("{ReplaceNamespace}", projectName);
            // Has no marker and no GetObject override: it declares constructors that pass straight
            // to TorlerelSystem.Resources.ResourceManager, so it is written unchanged.
            string MyResourceManagerText =
                """
                using System.Reflection;
                using System.ComponentModel;

                namespace MySystem.Resources
                {
                    /// <summary>
                    /// ResourceManager
                    /// </summary>
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    public class ResourceManager : TorlerelSystem.Resources.ResourceManager
                    {
                        /// <summary>
                        /// ResourceManager
                        /// </summary>
                        /// <param name="resourceSource">resourceSource</param>
                        public ResourceManager(System.Type resourceSource) : base(resourceSource) { }

                        /// <summary>
                        /// ResourceManager
                        /// </summary>
                        /// <param name="baseName">baseName</param>
                        /// <param name="assembly">assembly</param>
                        public ResourceManager(string baseName, Assembly assembly) : base(baseName, assembly) { }

                        /// <summary>
                        /// ResourceManager
                        /// </summary>
                        /// <param name="baseName">baseName</param>
                        /// <param name="assembly">assembly</param>
                        /// <param name="resourceSource">resource Source</param>
                        public ResourceManager(string baseName, Assembly assembly, System.Type resourceSource) : base(baseName, assembly, resourceSource) { }
                    }
                }
                """;

            // The table file was written above. If one of these three writes throws, the exception
            // reaches ProcessResourcesFiles' catch and the files after it are not written.
            File.WriteAllText(Path.Combine(saveFilePath, "ComponentResourceManager.cs"), ComponentResourceManagerText, Encoding.UTF8);
            File.WriteAllText(Path.Combine(saveFilePath, "ResourceManager.cs"), ResourceManagerText, Encoding.UTF8);
            File.WriteAllText(Path.Combine(saveFilePath, "MyResourceManager.cs"), MyResourceManagerText, Encoding.UTF8);
        }

    }

}
