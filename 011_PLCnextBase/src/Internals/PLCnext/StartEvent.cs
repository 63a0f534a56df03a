/*
 * Runs the one-time setup of the PLCnextBase library when the eCLR starts in its primary domain.
 * The static constructor registers AppStart as a start event, and AppStart then logs and announces
 * the library version, deletes outdated files, copies the libraries, and writes the notification
 * logger and ACF configuration. Most steps compare ServiceVersion, read once from the shell's
 * "Version" command and cached on the instance, against LibraryInfo.Version, and act only when the
 * installed service is older. Old ACF files are deleted before SetupAcfConfig writes new ones, and
 * libraries are copied before SetupAcfConfig checks for the services library. SetupLibraries,
 * SetupNotificationLogger and SetupAcfConfig catch their own exceptions and report them instead of
 * throwing.
 */
using Arp.System.Commons.Services.Io;
using Arp.System.Nm.Services;
using Arp.System.Rsc.Services;
using Eclr;
using PLCnextBase.Commons.Serialization.Xml;
using PLCnextBase.Internals.PLCnext.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PLCnextBase.Internals.PLCnext
{
    /// <summary>
    /// Executed at application start
    /// </summary>
    public class StartEvent
    {

        /// <summary>
        /// eCLR startup method
        /// </summary>
        [Export]
        static StartEvent()
        {
            // Only the primary domain registers the start event, so AppStart is queued once rather
            // than once per domain. The instance stays referenced through the static field
            // startEvent.
            if (Eclr.Environment.IsPrimaryDomain(new object()))
            {
                // Create `StartEvent` instance depending on primary domain
                startEvent = new StartEvent();

                // Add `AppStart` method to the application start event list.
                Eclr.Pcos.Resource.AddStartEvent(new ThreadStart(startEvent.AppStart));             
            }
        }
        public StartEvent() { }

        private static StartEvent startEvent;
        /// <summary>
        /// pcweProjectPath is the source of library updates and of the stale config checked during
        /// cleanup. defaultProjectPath receives the redirect files. projectPath holds the generated
        /// configs and libraries that the redirects point to.
        /// </summary>
        private const string pcweProjectPath = "/opt/plcnext/projects/current/";
        private const string defaultProjectPath = "/opt/plcnext/projects/Default/";
        private const string projectPath = "/opt/plcnext/projects/PLCnextBase/";
        private static string pcweAcfConfigFileName = "PLCnextBase.acf.config";
        private static string acfServicesLibraryFile = "Libs/PLCnextBase/libPLCnextBase.Services.so";
        private static string acfSmartDeviceLibraryFile = "Libs/PLCnextBase/libPLCnextBase.SmartDevice.so";
        
        /// <summary>
        /// Application start method. Called once when the program is launched.
        /// </summary>
        private void AppStart()
        {
            Log.Info("PLCnextBase: Version {0}", LibraryInfo.Version);
            SendVersionNotification();
            // ServiceVersion is first read inside CleanupProjectDirectory, so the shell query runs
            // there. A parse exception from it ends AppStart before the later setup steps.
            CleanupProjectDirectory();
            SetupLibraries();
            SetupNotificationLogger();           
            SetupAcfConfig();
        }

        private bool showRestartNotification = false;
      
        /// <summary>
        /// Sends notification for IEC logging purposes
        /// </summary>
        private void SendVersionNotification()
        {
            // Scans every known notification id for the name. If several ids match, the last one
            // scanned is kept.
            INotificationManagerService notification = (INotificationManagerService)ServiceManager.Instance.GetService(typeof(INotificationManagerService), typeof(NotificationManagerServiceProxy));
            foreach (uint id in notification.GetAllKnownNotificationNameIds())
            {
                if (notification.GetNotificationName(id) == "PLCnextBase.Iec.Version")
                {
                    notificationId = id;
                }
            }

            // Zero means no match was found, relying on the field's initial value of 0. The name
            // is then registered with Trace severity and the payload type's full name.
            if (notificationId == 0)
            {
                notificationId = notification.RegisterNotification("PLCnextBase.Iec.Version", "Eclr", Severity.Trace, typeof(VersionInformationPayload).FullName);
            }

            notification.SendNotification(notificationId, DateTime.Now, new VersionInformationPayload(LibraryInfo.AssemblyFileVersion).ToString());
        }
        
        uint notificationId = 0;

        private Version currentServiceVersion;

        /// <summary>
        /// Queried lazily and cached for the life of this instance. Every later comparison in
        /// AppStart therefore uses the version reported before any files were changed here.
        /// </summary>
        private Version ServiceVersion{
            get{
                if(currentServiceVersion == null)
                {
                    ShellInterface shell = ShellInterface.GetInstance();
                    shell.SyncExecuteCommand("Version", 1000);
                    string res = shell.Response.Trim();
                    // An empty or "N/A" reply becomes Version 0.0. SetupLibraries and
                    // SetupAcfConfig treat that value as a first installation.
                    if (res == "" || res == "N/A"){
                        currentServiceVersion = new Version();
                    } else {
                        // Keeps only the leading run of digits and dots, so "1.7.0 beta" gives
                        // "1.7.0" and Version 1.7.0. Version.Parse throws when that prefix is
                        // empty or malformed, for example a reply starting with "v" or a single
                        // number "2". The exception reaches the caller because the getter catches
                        // nothing.
                        int len = 0;
                        foreach (char c in res.ToCharArray())
                        {
                            if((('0' > c) || (c > '9')) && (c != '.')){
                                break;
                            }
                            len++;
                        }
                        currentServiceVersion = Version.Parse(res.Substring(0, len));
                    }
                }
                return currentServiceVersion;
            }
        }

        /// <summary>
        /// Deletes non used files in the project directory
        /// </summary>
        private void CleanupProjectDirectory()
        {
            // A file can be queued twice. On an update past 1.6, the SmartDevice config is added
            // by both checks, but the second attempt finds it gone and is not counted.
            LinkedList<string> deleteFiles = new LinkedList<string>();
            string pcweConfig = pcweProjectPath + pcweAcfConfigFileName;
            if (System.IO.File.Exists(pcweConfig))
            {
                // The config is still active,
                // As there is no true unload mechanism, this config will break up any later version of PLCnextBase
                // until the eCLR is reset.
                deleteFiles.AddLast(pcweConfig);
            }
              
            // Only an older service than library removes the generated ACF
            // files so SetupAcfConfig can write them fresh.
            if (ServiceVersion < LibraryInfo.Version)
            {
                // This is an update from an older version. Old configuration has to be removed.
                // Old device components are still loaded. This has been fixed for future updates.
                // Components have to be removed before the new ACF configuration is loaded.
                Log.Debug("PLCnextBase: Clean up acf configuration");

                deleteFiles.AddLast(projectPath + "PLCnextBase.acf.config");
                deleteFiles.AddLast(projectPath + "PLCnextBase.Services.acf.config");
                deleteFiles.AddLast(projectPath + "PLCnextBase.SmartDevice.acf.config");
            }

            // Components left out of new Version(1, 6) count as lower than 0, so a library version
            // 1.6.0 already passes this test while 1.6 itself does not.
            if (LibraryInfo.Version > new Version(1, 6))
            {
                // Remove acf.config file from previous installation method using download directory.
                deleteFiles.AddLast(projectPath + "PLCnextBase.SmartDevice.acf.config");

                deleteFiles.AddLast(projectPath + "Libs/libPLCnextBase.SmartDevice.so");
            }

            // Each delete has its own try block, so a failing file is logged as a warning and the
            // rest are still tried. removedFiles counts only files actually deleted.
            int removedFiles = 0;
            foreach (string file in deleteFiles)
            {
                try
                {
                    if (System.IO.File.Exists(file))
                    {
                        System.IO.File.Delete(file);
                        Log.Debug("PLCnextBase: Clean up {0}", file);
                        removedFiles++;
                    }
                }
                catch (Exception e)
                {
                    Log.Warning("PLCnextBase: Failed to clean up {0}. {1}", file, e.Message);
                }
            }
            if(removedFiles > 0){
                Log.Info("PLCnextBase: Cleaned up {0} unused files. Restart recommended.", removedFiles);
            }
        }

        /// <summary>
        /// Installs or updates PLCnextBase library project files
        /// </summary>
        private void SetupLibraries()
        {
            // Runs only when the installed service is older than this library, which includes the
            // 0.0 value for no installed service.
            if (ServiceVersion < LibraryInfo.Version)
            {
                try
                {
                    if (ServiceVersion == new Version())
                    {
                        // First installation
                        Log.Info("PLCnextBase: Install libraries", ServiceVersion, LibraryInfo.Version);
                    }
                    else
                    {
                        // Update
                        Log.Info("PLCnextBase: Update libraries from {0}", ServiceVersion, LibraryInfo.Version);
                    }

                    // Resolved through ServiceManager directly with the "Arp" provider, the same
                    // pair that the DirectoryService property of RscServiceProvider uses.
                    IDirectoryService directoryService = (IDirectoryService)ServiceManager.Instance.GetService(typeof(IDirectoryService), typeof(DirectoryServiceProxy), "Arp");

                    string updateDirectory = "/opt/plcnext/projects/current/Libs/PLCnextBase";
                    string targetDirectory = "/opt/plcnext/projects/PLCnextBase/Libs";
                    
                    // Copies the library folder of the current project into PLCnextBase/Libs,
                    // where SetupAcfConfig later looks for libPLCnextBase.Services.so.
                    directoryService.Copy(updateDirectory, targetDirectory, true);
                }
                catch (Exception e)
                {
                    // A failed copy is reported through ErrorLog, and AppStart carries on with the
                    // logger and ACF setup.
                    ErrorLog.SetError("PLCnextBase: Failed to update libraries. " + e.Message);
                }
            }
        }

        /// <summary>
        /// Create redirect configuration for offline notification logger
        /// </summary>
        private void SetupNotificationLogger()
        {
            // The redirect goes to two places, the Default project and the global config tree.
            // Each is written only where its directory already exists.
            String redirectPath = defaultProjectPath + "Services/NotificationLogger/PLCnextBase.config";
            string globalRedirectPath = "/opt/plcnext/config/" + "Services/NotificationLogger/PLCnextBase.config";
            string[] redirectPaths = { redirectPath, globalRedirectPath };

            // The redirect only includes every *.archive.config under the PLCnextBase project, so
            // the archive file itself lives beside the other PLCnextBase files.
            NotificationLoggerConfigurationDocument redirect = new NotificationLoggerConfigurationDocument
            {
                Includes = new List<IncludeInfo> { new IncludeInfo { Path = "$ARP_PATH_PROJECTS_DIR$/PLCnextBase/Services/NotificationLogger/*.archive.config" } }
            };
            
            // Defines one archive named PLCnextBase for notifications named PLCnextBase. It is
            // stored under the home logs folder in files of at most 10MB, deleting the 16 oldest
            // entries on size reduction.
            NotificationLoggerConfigurationDocument config = new NotificationLoggerConfigurationDocument
            {
                Archives = new List<ArchiveInfo> { new ArchiveInfo {
                    Name = "PLCnextBase",
                    Notifications = new List<NotificationInfo> {
                        new NotificationInfo {
                            Name = "PLCnextBase"
                        }
                    },
                    Storage = new StorageInfo {
                        Path = "$ARP_PATH_HOME_DIR$/logs",
                        SizeLimitation = new SizeLimitationInfo
                        {
                            FileSizeLimitation = new FileSizeLimitationInfo()
                            {
                                MaxFileSize = "10MB"
                            }
                        },
                        SizeReduction = new SizeReductionInfo
                        {
                            DeleteOldestEntries = new DeleteOldestEntriesInfo()
                            {
                                NumberOfEntriesToDelete = 16
                            }
                        }
                    }
                },
                }
            };
            try
            {
                bool foundRedirect = false;
                bool createdNew = false;
                
                foreach (string path in redirectPaths) {
                    // Create configuration redirect file
                    if (RscServiceProvider.DirectoryService.Exists(
                        Path.GetDirectoryName(path).Replace('\\', '/')))
                    {
                        // Existing redirect files are never overwritten, so an edited redirect is
                        // kept across starts.
                        if (!File.Exists(path))
                        {
                            MemoryStream redirectStream = new MemoryStream();
                            XmlWriter redirectWriter = new XmlWriter(redirectStream);
                            redirect.Serialize(redirectWriter);
                            // The serialized document is rewound to position 0 so
                            // FileService.Write reads it from the beginning.
                            redirectStream.Seek(0, SeekOrigin.Begin);
                            RscServiceProvider.FileService.Write(path, true, new TraitItem[0], redirectStream);
                            Log.Debug("PLCnextBase: Notification logger redirect created: {0}", path);
                            createdNew = true;
                        }
                        else
                        {
                            Log.Debug("PLCnextBase: Notification logger redirect already exists at `{0}`", path);
                            foundRedirect = true;
                        }
                    }
                }

                // The warning fires only when neither redirect directory existed, because both
                // flags stay false only then.
                if (!(foundRedirect || createdNew))
                {
                    Log.Warning("PLCnextBase: Notification logger redirect was not created. " +
                        "Manual setup of archive is required.");
                }
                                
                string archiveDirectory = projectPath + "Services/NotificationLogger/";
                string archiveFilePath = archiveDirectory + "PLCnextBase.archive.config";

                // The archive directory is created when missing, so the archive file write below
                // has a target folder on a fresh project.
                if (!RscServiceProvider.DirectoryService.Exists(archiveDirectory))
                {
                    RscServiceProvider.DirectoryService.Create(archiveDirectory);
                }
                
                // Create configuration
                if (!File.Exists(archiveFilePath))
                {
                    MemoryStream configStream = new MemoryStream();
                    XmlWriter configWriter = new XmlWriter(configStream);
                    config.Serialize(configWriter);
                    configStream.Seek(0, SeekOrigin.Begin);
                    RscServiceProvider.FileService.Write(archiveFilePath, true, new TraitItem[0], configStream);
                    createdNew = true;
                    Log.Info("PLCnextBase: Notification logger archive configuration created");
                }
                else
                {
                    Log.Debug("PLCnextBase: Notification logger configuration already exists at `{0}`", archiveFilePath);
                }
            }
            catch (Exception)
            {
                Log.Warning("PLCnextBase: Notification logger configuration was not created. " +
                    "Manual setup of archive is required.");
            }  
        }

        /// <summary>
        /// Installs or updates ARP configuration files
        /// </summary>
        private void SetupAcfConfig()
        {
            try {
                // Only install acf config when there has been an update or initial setup.
                // Note: A later restart of the eCLR updates the `Default.acf.config` file, which triggers a later update of PLCnextBase.dll.
                // This can still lead to performance issues as it happens next to the normal `AppStart()` call from PLCnextBase.
                if (ServiceVersion < LibraryInfo.Version)
                {
                    Log.Info("PLCnextBase: Setup ACF configuration");

                    // Add create acf.config redirect file
                    // This is needed to allow the use of relative paths whereever a normally the `$ARP_PROJECT_DIR_PATH$` variable would be used
                    // The `$ARP_PROJECT_DIR_PATH$` variable points to the `Default` project by default
                    // This redirect to the actual `PLCnextBase` project
                    AcfConfigDocument configurationRedirectDoc = new AcfConfigDocument();

                    // The include pattern picks up every *.acf.config in the PLCnextBase project,
                    // including PLCnextBase.Services.acf.config written further down.
                    configurationRedirectDoc.Includes.Add(new IncludeInfo(projectPath + "*.acf.config"));

                    MemoryStream redirectStream = new MemoryStream();
                    XmlWriter redirectWriter = new XmlWriter(redirectStream);
                    configurationRedirectDoc.Serialize(redirectWriter);
                    redirectStream.Seek(0, SeekOrigin.Begin);
                    RscServiceProvider.FileService.Write(defaultProjectPath + "PLCnextBase.acf.config", true, new TraitItem[0], redirectStream);
                    Log.Debug("PLCnextBase: Acf configuration redirect created: {0}", defaultProjectPath + "PLCnextBase.acf.config");

                    //Add process and component
                    AcfConfigDocument acfConfigDoc = new AcfConfigDocument();

                    // Declares the PLCnextBase process and places the Plc domain proxy component
                    // in it. This document replaces the file that CleanupProjectDirectory deleted
                    // on update.
                    acfConfigDoc.Processes.Add(new ProcessInfo("PLCnextBase", "$ARP_ACF_SETTINGS_FILE$"));

                    // PlcDomain Component Configuration
                    acfConfigDoc.Components.Add(new ComponentInfo(
                       "PLCnextBase.Plc.DomainProxy",
                       "Arp::Plc::Domain::PlcDomainProxyComponent",
                       "Arp.Plc.Domain.Library",
                       "PLCnextBase",
                       null
                   ));

                    MemoryStream memStream = new MemoryStream();
                    XmlWriter writer = new XmlWriter(memStream);
                    acfConfigDoc.Serialize(writer);
                    memStream.Seek(0, SeekOrigin.Begin);
                    RscServiceProvider.FileService.Write(projectPath + "PLCnextBase.acf.config", true, new TraitItem[0], memStream);
                    Log.Debug("PLCnextBase: Process configuration created: {0}", projectPath + "PLCnextBase.acf.config");

                    // The services component is configured only when its library file already
                    // exists under the PLCnextBase Libs folder. The library path written into the
                    // document stays relative.
                    string servicesLibraryFile = "Libs/libPLCnextBase.Services.so";
                    string servicesLibraryPath = projectPath + servicesLibraryFile;
                    var configFile = projectPath + "PLCnextBase.Services.acf.config";
                    if (System.IO.File.Exists(servicesLibraryPath))
                    {
                        Log.Debug("PLCnextBase: Write " + configFile);

                        // Add component configuration for service provider
                        acfConfigDoc = new AcfConfigDocument();

                        acfConfigDoc.Libraries.Add(new Configuration.LibraryInfo(
                            "PLCnextBase.Services.Library",
                            servicesLibraryFile));
                        acfConfigDoc.Components.Add(new ComponentInfo(
                            "PLCnextBase.Services.ServiceProvider",
                            "PLCnextBase.Services.ServiceProviderComponent",
                            "PLCnextBase.Services.Library",
                            "PLCnextBase",
                            null
                        ));

                        memStream = new MemoryStream();
                        writer = new XmlWriter(memStream);
                        acfConfigDoc.Serialize(writer);
                        memStream.Seek(0, SeekOrigin.Begin);
                        RscServiceProvider.FileService.Write(configFile, true, new TraitItem[0], memStream);
                        Log.Debug("PLCnextBase: Acf configuration created: {0}", configFile);
                    }
                }
                // ServiceVersion still holds the value read before setup. A value of 0.0 means a
                // first installation that needs a restart, and an older version means an update
                // was written. An equal or newer service gives no warning.
                if(ServiceVersion == new Version()){
                    ErrorLog.SetWarning("PLCnextBase: Service components configured but not available yet. Device restart required.");
                } else if (ServiceVersion < LibraryInfo.Version){
                    ErrorLog.SetWarning("PLCnextBase: Service components were updated from " + ServiceVersion + " to " + LibraryInfo.Version + ". Device restart recommended.");
                }
            } catch (Exception e){
                ErrorLog.SetError("PLCnextBase: Error while setting up service components. " + e.Message);
            }                
        }
    }
}
