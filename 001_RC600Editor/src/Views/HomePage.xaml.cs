using System.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using RC600_Editor.Classes;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Inputs;

#if WINDOWS
using global::Windows.Media.Core;
#endif

namespace RC600_Editor.Views;

using RC600_Editor.Behaviors;

public partial class HomePage : ContentView
{
    /// <summary>
    /// Fallback rotator height when no preference is stored or the stored value is NaN or infinite.
    /// </summary>
    private const float DefaultRotatorHeight = 320f;

    /// <summary>
    /// The view model is shared with other views, so the handlers attached here stay attached to it
    /// for as long as that view model lives.
    /// </summary>
    public HomePage(MainViewModel mainViewModel)
    {
        MainViewModel = mainViewModel;
        BindingContext = mainViewModel;
        // Set before InitializeComponent so XAML bindings that read GrayColor see the theme value
        // on the first pass; the cast throws if the application resources lack "GrayColor".
        MainViewModel.NotificationClosed += MainViewModel_NotificationClosed;
        MainViewModel.GrayColor = (Color)Application.Current.Resources["GrayColor"];
        InitializeComponent();
        // Runs after InitializeComponent because RotatorView only exists once the XAML has been
        // loaded.
        ApplyRotatorHeight();

        // Kept in a field so the same delegate instance can later be passed to -= on
        // RcPropertyChanged; a fresh lambda would not match.
        RcPropertyChangedEventHandler = (_, _) => GetDeviceInformation();

        MainViewModel.RcPropertyChanged += RcPropertyChangedEventHandler;
    }

    /// <summary>
    /// A new item and a new Command are built on every read, so bindings never share state between
    /// reads.
    /// </summary>
    private RcRotatorItem WakeUpRotatorItem => new RcRotatorItem
    {
        Image = "rc600_image.png",
        Title = "Welcome to RC600 Manager",
        Description = "The home page has been put to sleep!\nA deep sleep to preserve battery life on your mobile device.",
        NavigateCommand = new Command(async () =>
        {
            // Clearing the selection first lets the same item be picked again after the user comes
            // back.
            RotatorView.SelectedItem = null;
            // The rotator stays hidden while navigation runs and is shown again after a 500 ms
            // pause, so the page does not redraw mid-transition.
            RotatorView.IsVisible = false;

            // UseProView picks which settings view the navigation command receives.
            if (MainViewModel.UseProView)
                MainViewModel.NavigateToViewCommand.Execute(typeof(SettingsProView));        
            else
                MainViewModel.NavigateToViewCommand.Execute(typeof(SettingsView));

            // IsBusy is cleared before the delay, so the busy indicator goes away before the
            // rotator reappears.
            MainViewModel.IsBusy = false;
            await Task.Delay(500);
            RotatorView.IsVisible = true;
        })
    };

    public PropertyChangedEventHandler RcPropertyChangedEventHandler;
    public MainViewModel MainViewModel { get; }

    /// <summary>
    /// True only when a drive is connected, the edit view is off and the connected drive passes the
    /// RC-600 internal drive check; all three must hold.
    /// </summary>
    public bool DriveIsConnected => MainViewModel.DriveIsConnected && !MainViewModel.UseEditView && RcHelpers.IsRc600IntenalDrive(MainViewModel.ConnectedDrive);

    /// <summary>
    /// Each carousel list is a computed property, so every binding read creates new items.
    /// </summary>
    public List<RcRotatorItem> SlowPokeItems => new()
    {
        WakeUpRotatorItem
    };

    public List<RcRotatorItem> AboutUsItems => new()
    {
        new RcRotatorItem
        {
            // Image names refer to app resources; a misspelled name shows no image rather than
            // throwing.
            Image = "aboutpage-image-ar-1.png",
            Title = "Welcome to RC600 Manager",
            Description = "RC600 Manager is an open-source software for Boss RC-600 users to better organize their projects, control the Boss RC-600 more efficiently, and use the RC-600 in combination with tools like SoundCloud, YouTube, and the Internet."
        },
         new RcRotatorItem
        {
            Image = "aboutpage-image-xr-1.png",
            Title = "How it works",
            Description ="RC600 Manager communicates with your Boss RC-600 via its system drive, accessible through USB, to upload and manage files. Commands and settings are transmitted by creating unique files containing this information. These files originate from RC600 Manager or, at your request, from a web application."
        },
        new()
        {
            Image = "aboutpage-image-xr-2.png",
            Title = "What it does",
            Description = "RC-600 Manager streamlines workflow by allowing users to import audio and MIDI from online sources directly into factory folders via the favorites page. The assignment manager enables intuitive mapping of backing files and MIDI to factory folders, enhancing performance. Additionally, editing your backing audio (such as changing tempos, extracting segments, and exporting enhanced versions) can be achieved quickly and easily through the intuitive interface."
        },
        new()
        {
            Image = "aboutpage-image-xr-3.png",
            Title = "How to use it",
            Description = "RC-600 Manager versatility extends to both home and venue use, allowing for preparation and management of projects either within the app's internal folders or factory folders through the assignment manager. Users can conveniently prepare and manage their projects and songs, facilitating easy file transfers to their computers for backup. Once completed, projects can be readily loaded back into the RC600."
        }
    };

    public List<RcRotatorItem> ModernStandardItems => new()
    {
        new()
        {
            // These descriptions hold percent-escapes such as %2c and %0D%0A, so whatever displays
            // them has to unescape the text.
            Image = "aboutpage-image-ms-1.png",
            Title = "Modern and Standard",
            Description = "Welcome to RC600 Manager%3a your all-in-one solution for seamless file management and organization tailored for RC600 users. Whether you%27re on a Windows computer, a Mac with Parallels Desktop%2c an iPad%2c or an Android device%2c RC600 Manager is designed to work across a diverse range of devices. It%27s compatible with the Boss RC-600 (Parallels devices can only use the professional version) and supports both Factory Preset and User Preset directories. If you%27re already familiar with these concepts%2c great! If not%2c don%27t worry%21 Our native files management system is user-friendly and straightforward. The init-user-action command allows you to switch between Factory Preset and User Preset at any time%2c with just one action%2c without needing to modify any settings. You can also find all important RC-600 commands%2c such as clearing Loop 1 or resetting Loop 2%2c within this command.%0D%0A%0D%0AThe standard userinterface is designed for users who prefer a more visual and interactive experience for organizing and managing their projects. It offers a bookmark-style page for the internal drive and provides an easy-to-use interface for managing the entire drive.%0D%0A%0D%0AWith snapshot backups%2c you can save your projects and back up your library at any time. Each sync command allows you to load a new snapshot and replace your RC-600 library%nentirely."
        },
        new()
        {
            Image = "aboutpage-image-ms-2.png",
            Title = "Project Management",
            Description = "%2aNote%3a All text-based descriptions regarding their categories primarily address the main view and the modern user interface.%2a For the standard user interface mode%2c please skip this category.%0D%0A%0D%0ALoops%0D%0A%0D%0APlease insert your Loops here!%0D%0A%0D%0AFor this category%2c you can simply import any loop%2c stereo file%2c or standard backing file into this folder. If you have completed a song or composition or want to save your project%2c you can click the loop button to snapshot all the sessions%2c songs%2c backings%2c MIDI files%2c and even assignments or widgets assigned to this project. When loaded%2c it will restore all the assignments and backings to their respective categories. Afterward%2c you can click the initialize button and resume recording.%0D%0A%0D%0AThese widgets serve as quick assignment tools for your projects. They are the most accessible way to assign files to folders while saving custom assignments. You can simply drag and drop any backing file or MIDI file from the widget directly onto a folder to assign it%2c and the system will remember your preferred folders for this file. The assignment is automatic%21%0D%0A%0D%0AYou can create unlimited widgets for loops and use the left dragger to position them anywhere on the home page. This home page serves as a general directory or manager for your projects%21%0D%0A%0D%0A%2aImportant%3a%2a When using Parallels Desktop on a Mac to load or create the library or projects%2c sometimes a refresh is needed to update the factory folder structure after moving or deleting files in the user folder. When you drag the a widget to a new placement just choose the bookmark button in order to open the Boss RC-600 from the Rc600 Manager%2c and then select only (rename)%2c and confirm with Boss button. Do not uncheck the backup options.%0D%0A%0D%0ABackups system"
        },
    };

    public List<RcRotatorItem> EditProItems => new()
    {
        new ()
        {
            Image = "aboutpage-image-ms-3.png",
            Title = "Edit Pro Mode",
            Description = "This section describes the components of the Edit Pro user interface.%0D%0A%0D%0A"
        }
    };

    public List<RcRotatorItem> LogHelpers => new()
    {
        new()
        {
            Image = "log-helpers.png",
            Title = "Creating a log file via livestream",
            Description = "You can switch the log livestream on or off here on the logs page and start a new log that will be saved for you to check for errors.%0D%0A%0D%0AIf you send me a log file beforehand with as many error facts as possible, I can correct the error for you in the next update and send you the update directly."
        },
        new()
        {
            Image = "log-helpers.png",
            Title = "Backing files analysis logs",
            Description = "When analyzing audio files to identify tempo and scale, a log is written to the analysis folder located within the main application directory. In case any audio library fails during analysis, a 'failed log' is saved. The most recent log files are accessible via the log page.%0D%0A%0D%0AIf you want delete any log fils, you can find this under the directories page.%0D%0A%0D%0APlease allow a few seconds for the first analysis log to appear. New analyses are added in reverse chronological order to each log file. Each log file is named with a timestamp to ensure easy identification."
        },
        new()
        {
            Image = "log-helpers.png",
            Title = "Time stretching logs",
            Description = "When converting audio to new tempos%2c a log is written to the timestretching folder located within the main application directory. This log records any changes to tempos%2c while providing information about files and their durations. You can also find your exported audio files within this folder."
        },
        new()
        {
            Image = "log-helpers.png",
            Title = "Factory folder logs",
            Description = "When you apply a MIDI and backing to a folder%2c a log is written to the logs folder in your project directory. This shows you the files you applied%2c identifies empty folders%2c and lists any assignments that were unsuccessful. You may have missed a file or attempted to load an item that was not 48k 16-bit stereo (for backings) or mono MIDI files in Bosss drum format. Any errors and your assignments of MIDI and backings are logged here.%0D%0A%0D%0AWhen you choose the reset button to restore the folders%2c the assignments may fail on non-critical or non-backing files. You will see a series of alert messages informing you that the system has switched to read-only mode.%0D%0A%0D%0AOn Parallels Desktop%2c it%27s best to restart the RC app later%2c as Parallels Desktop%2c Apple SSD%2c and the RC%27s internal drive sometimes present issues when dealing with numerous files."
        },
        new()
        {
            Image = "add-channel-pipe-back.png",
            Title = "Collecting error information",
            Description = "Weve discussed the log%27s role in identifying issues%2c and the RC600 Manager can analyze each assignment process to display the results and any errors. The Assignment Manager makes it easy to switch between factory folders%2c allowing for comparison between two folders containing similar files but exhibiting different issues as you experiment with assignments.%0D%0A%0D%0AWere striving to deliver the best possible app%2c and error logs serve as crucial clues for pinpointing the cause of problems%2c allowing for quick fixes and updates that can be readily modified and updated."
        }
    };
    /// <summary>
    /// Sets the rotator height from the "Rc600HomepageRotatorHeight" preference, falling back to
    /// 320 when the value is missing, NaN or infinite.
    /// </summary>
    private void ApplyRotatorHeight()
    {
        // RotatorView can be null if the XAML failed to load.
        if (RotatorView is null)
            return;

        float configuredHeight = Preferences.Get("Rc600HomepageRotatorHeight", DefaultRotatorHeight);
        if (float.IsNaN(configuredHeight) || float.IsInfinity(configuredHeight))
            configuredHeight = DefaultRotatorHeight;

        // Clamped to at least 1, so zero or negative values become 1; a stored -50 gives a height
        // request of 1.
        RotatorView.HeightRequest = Math.Max(1, configuredHeight);
    }

    public List<RcRotatorItem> VersionItems => new()
    {
        new()
        {
            Image = "rc600_image.png",
            Title = "Version 1.0",
            Description = "This is the central management component of RC600 Manager. Its initial version, numbered 1.0, was released to the public on 10.01.2025. Go to the download page to explore the features of each version.",
            NavigateCommand = new Command(() =>
            {
                // OpenAsync is neither awaited nor checked, so a failure to launch the browser
                // goes unnoticed here.
                Launcher.Default.OpenAsync("https://downloads.example/version-1/");
            })
        },
         new()
        {
            Image = "rc600_image.png",
            Title = "Version 1.1",
            Description = "RC600 Manager update to version 1.1. New name RC600 Manager and interface highlights. New think%21 This is a small section%21",
            NavigateCommand = new Command(() =>
            {
                Launcher.Default.OpenAsync("https://downloads.example/version-1/");
            })
        },
        new()
        {
            Image = "rc600_image.png",
            Title = "Version 1.2",
            Description = "Coming Soon%21",
            NavigateCommand = new Command(() =>
            {
                Launcher.Default.OpenAsync("https://downloads.example/version-1/");
            })
        }
    };

    public List<RcRotatorItem> ImportItems => new()
    {
        new()
        {
            Image = "aboutpage-image-ms-4.png",
            Title = "How can I use Quick Import?",
            Description = "Before using the Quick Import feature%2c you will need to request or create a YouTube API key. Please visit the FAQ%2c Privacy page%2c or email us for the URL to some documentation.%0D%0A%0D%0AYouTube Quick Import allows you to directly import channel audio to the RC-600 as a backing audio file%2c just like other assignments. To obtain the Video ID%2c you should install an extension in your browser%2c a process available for Google Chrome%2c Microsoft Edge%2c and Firefox. In Google Chrome and Microsoft Edge%2c you will find the extensions on this website on separate page%2c and you can install these extensions with just one click. Then%2c in Google Chrome%2c you%27ll see an icon in your browser%27s icon bar that you can right-click to open and pin it for easy access. Alternatively%2c in Microsoft Edge and Firefox%2c you can open it by clicking on the extensions icon%2c locating the downloaded extension%2c and clicking on the pin icon to fix it to your browser%27s icon bar.%0D%0A%0D%0ANow%2c browse to any YouTube video%2c and you will see a small icon appear alongside the video title in a blue bar. The Video ID is then straightforwardly extracted%21 Please do not use the pin to other videos while you are assigning the backing loop%2c if so%2c then the assignment will fail%21"
        },
        new()
        {
            Image = "aboutpage-import-soundcloud-0001.png"
            ,Description = "To install the extension%2c please open any YouTube channel or video in Google Chrome or Microsoft Edge. In the top right corner%2c you will see a function icon%2c which is large in Chrome and smaller to the left in Edge. Click on it%2c pin it%2c and then choose a manifest%2c download it%2c and install it by painting the Chrome function icon%2c and in Edge%2c please visit our FAQ page for more information."
        },
        new()
        {
            Image = "aboutpage-import-soundcloud-0003.png"
            ,Description = "There%27s no worries if you are eager to start using the app%2c project editor%2c or any of the RC600 Manager scripts that operate with the Selenium test tools. Just open a browser before starting the scripts%2c and%2c importantly%2c please dont open the browser only after running the script. After the script fails%2c log into your system drive on your RC600 items%21 If you see a new file in this drive%2c please contact us directly by email and delete this file%2c as it may be loaded stealthily into your RC600. We plan to look into this matter again shortly before the full app is released to the public.%0D%0A%0D%0ALets locate and copy the Video or Channel ID. On modern screens%2c the icon appears on the right and&#8230%3bis transparent%2c becoming visible when you hover over it. We can now make paste this id into the field within the Rc600 Manager and start to assign the channel.%0D%0A%0D%0AThe video ID is used by the Media Downloader application to fetch the stereo audio from YouTube. The video 11 characters are highlighted in the image within the input field of the Import Quick page.%0D%0A%0D%0AAll other steps are carried out in Rc600 Manager and the RC-600.%0D%0A%0D%0ABuffer mode will be enabled after audio download%2c as the scripts will run and assign loaded file to an empty backing user folder.%2a%0D%0A%0D%0ADepending on your RC600 status%2c your load memory may require clearing. This window includes a checkbox for this purpose. Allow a minute for unit to verifying that it is ready%2c and tap okay again.%2a Twice within buffer mode due to timing issues%0D%0A%0D%0ABuffer mode completed%2c if error display adding into user folder has failed possibly because your library is full%21 RC600 Manager includes a library cleaner there%2c or you can remove redundant files using the project managers. After clicking the buffer confirm button%2c your audio is loaded in the RC-600 to assign for an emptyLoop user folder."
        },
        new()
        {
            Image = "aboutpage-image-ms-5.png"
            ,Title = "How can I use the SoundCloud Search Engine?"
            ,Description= "The Import Quick Page offers a SoundCloud search engine to locate sounds on this network%2. Selecting a track generates a preview of the tracks tempo%2c offering several filters to narrow down your search. Alternatively%2c you can enter Direct File to include any audio you have uploaded on Google%2c through the app itself%2c or via the transfer files component. RC600 Manager provides a single collection to this component.%0D%0A%0D%0AAvailable audio searches will return the top 10 items located in seconds%2c with outdated links to the core items removed. Direct file import is also possible%2c and as long as you have the files on a drive or in cloud storage%2c they are included in the Import Quick Page%21. Ensure that both the MIDI and backing file are factory length%2c at least for the backings%21"
        }
    };

    public List<RcRotatorItem> ConnectDeviceItems => new()
    {
        new()
        {
            Image = "aboutpage-image-ms-8.png"
            ,Title = "Plugins for BOSS Audio Extractor"
            ,Description = "This plugin facilitates the conversion of backing audio to a native RC600 file format%2c achieved by clicking a button . It provides an extract feature for these projects and organizes files by factory folders using an assignment manager. The project assignments are inherited by a selection interface that integrates with ReaPack to download factory presents and directs files to a relative project location in each instance.%0D%0A%0D%0AThis host tracks selected paths for specific scripts and meeds to be run outside of the DAW.%0D%0A%0D%0ATemporary directory refresh%3a The app identifies files with the exact RC600 filename%2c regardless of whether they boast an extension%2c given the lack of variants. The setup activates with a click performed simultaneously while the host is inactive%2c and further operations await the processing of these files by the Lua scripts. Upon completion of the selection%2c assignment%2c and backup tasks%2c the files are retrieved at the click of a re-run button%2c set up identically with different actions. At the appropriate interval%2c the temporary setup ends%2c and host actions are reinstated%2c permitting further asynchronous actions using the system.%0D%0A%0D%0AUnknown source information%3a The plugin collects data from unknown sources%2c utilized for saving assignments. This information is analyzed%2c sorted%2c and forms a component specifically designed to process the unknown file formats generated by the plugin setup%2c which is subsequently converted to the RC formats. This path is relative to the project%2c and like all functions%2c we ensure a minimal workflow while emphasizing the utmost level of autonomy during these processes. Nonetheless%2c if the always-fresh approach based on template fails%2c you can still retrieve the files from the temporary directory."
        },
        new()
        {
            Image = "aboutpage-image-ms-9.png"
            ,Title = "The BOSS RC-600 pedal%2c including format compatibility. FAQs."
            ,Description = "What is the RC-600%3f RC-600 is a loop recording pedal%2c so Boss AI. Its a small%2c compact unit with three directories for Factory Projects%2c User Projects%2c and Backing Audio. You can put up to 200 backing files in this directory%2c organized into 100 subdirectories. The RC-600 can be connected to your computer via USB-C%2c and it will appear in%2c for instance%2c your files overview%2c usually near the top of your computer storage. The device has a large LCD screen%2c and using all the scripts or working with native files should be straightforward%21 Please open your RC-600 internal directory while working with files and scripts%2c as this is the location where the all files related to remote and remaining scripts%2c most of which are written in LUA (you need LUA setup%2c if you are unable to run some script).%0D%0A%0D%0AI just want RC-600 Manager to function as a storage center%2c database%2c or preset system%2c I believe its essentially the most basic and simple part of it%2c right%3f%0D%0AThats correct. The system is user-friendly%2c and if you are eager to start using RC600 Manager%2c you can quickly at least save your projects%2c backups%2c and device files on your computer. You may have already saved your sessions%2c loaded backing tracks with MIDI%2c or created a library of cuts. If youve started exploring%2c it would be a shame if any knowledge or time spent working with your projects disappeared%21%0D%0A%0D%0AAll you need to do is create a factory project or library first%2c then save it after adding your first upload%21"
        }
    };

    public List<RcRotatorItem> UltimateItems => new()
    {
        new()
        {
            Image = "aboutpage-image-ms-12.png"
            ,Title = "Ultimate Manager support"
            ,Description = "Im enthusiastic about sharing RC600 Manager%2c as Im confident it will enhance your experience with the Boss RC-600. It%27s not just about intuitive control and management of the RC-600s basic functions but also about showcasing the possibilities of user-friendly ways to control the system. I believe that managing the Boss RC-600 without an external computer program should be as straightforward and enjoyable as using any audio program or plugin%21%0D%0A%0D%0AFrom our perspective%2c the app is available to everyone%2c making it a universal tool. However%2c for those interested in supporting us and further developing this app%2c weve created a premium version in the Google Play Store. This version includes advanced control features that are fully compatible with all original file formats%21 By purchasing this app%2c youll be supporting our future endeavors and also saving a little on your online subscription costs through our app. Maintaining a free service%2c even for most%2c is another significant aspect that our app supports by improving and simplifying the saving processes for users like you. When you download the app in the free mode you will not find the piano player and the native Edit Point app. You need RC600 Manager ultimate to save backing files as RC-600 backings without the restrictive 2-bit format%2c preserving full CD-quality audio resolution for your projects and backing when using Boss original BCX converter and this app files assignments to save new native user projects and load them back in to Boss RC-600."
        },
        new()
        {
            Image = "aboutpage-image-ams-10.png"
            ,Title = "Additional information"
            ,Description = "This app is local%2c and we are not recording or following your behavior as a user in any way%2c to conclude"
        },
        new()
        {
            Image = "aboutpage-image-ams-11.png"
            ,Title = "Professional integration highlights"
            ,Description = "We incorporate a range of prominent libraries from Syncfusion%2c Google%2c and SkiaSharp%2c among many others%2c to deliver our applications and its professional functionalities. Specifically%2c we use a time-stretching library and the Vanatoly wave analyzer DLL to automatically analyze and convert all application backing audio. Our user interfaces utilize the default .NET MAUI features%2c with components fine-tuned to match the RC-600s color scheme. Our aim is to create software that is user-friendly%2c straightforward%2c and grounded in Natives XML structure."
        }
    };

    /// <summary>
    /// When a notification closes, DriveIsConnected is raised again so bindings re-read it.
    /// </summary>
    private void MainViewModel_NotificationClosed(object sender, EventArgs e)
    {
        OnPropertyChanged(nameof(DriveIsConnected));
    }

    /// <summary>
    /// Width, Height and IsVisible changes copy this view's Height into the rotator's
    /// HeightRequest. This overrides the preference value set by ApplyRotatorHeight once layout
    /// reports a size.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        // propertyName may be null; the comparisons then fail and only the base call runs.
        if (propertyName == nameof(Width) ||
            propertyName == nameof(Height) ||
            propertyName == nameof(IsVisible))
            RotatorView?.SetValue(Syncfusion.Maui.Rotator.SfRotator.HeightRequestProperty, Height);

        base.OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// RcPropertyChanged may be raised off the UI thread, so this method posts itself back to the
    /// main thread before touching any controls.
    /// </summary>
    private void GetDeviceInformation()
    {
        if (!MainThread.IsMainThread)
        {
            // Posted asynchronously, so the picker reset runs after the current caller returns.
            MainThread.BeginInvokeOnMainThread(GetDeviceInformation);
            return;
        }

        // The pickers go back to index 0 before DriveIsConnected is raised, so controls that
        // depend on it see reset pickers.
        ResetPickers();
        OnPropertyChanged(nameof(DriveIsConnected));
    }

    /// <summary>
    ///     Resets the selected index of the pickers to their default values.
    /// </summary>
    private void ResetPickers()
    {
        // Marshals to the UI thread again, which covers callers other than GetDeviceInformation.
        UiThreadHelper.Invoke(() =>
        {
            // Index 0 assumes each picker has at least one item.
            pathPickerMn1.SelectedIndex = 0;
            pathPickerMn2.SelectedIndex = 0;
        });
    }

    // Button click events
    private void ButtonClicked(object sender, EventArgs e)
    {
        // DisplayAlert's task is not awaited, so the handler returns while the alert is still
        // showing.
        Shell.Current.DisplayAlert("", "Please load the factory library first.", "OK");
    }

    /// <summary>
    /// async void event handler. The catch keeps a failed modal push from becoming an unhandled
    /// exception.
    /// </summary>
    private async void OnManageAssignmentsClicked(object sender, EventArgs e)
    {
        try
        {
            await Navigation.PushModalAsync(new ManageViewWindow(MainViewModel), true);
        }
        catch (Exception ex)
        {
            // The error message is copied to the clipboard and not shown to the user. If this call
            // throws, nothing catches it.
            await Clipboard.SetTextAsync(ex.Message);
        }

    }

    private void OnBackupUserFilesButtonClicked(object sender, EventArgs e)
    {
        // The 0 argument is passed straight to the command; these handlers never check CanExecute.
        MainViewModel.BackupUserFilesCommand.Execute(0);
    }

    private void OnLoadUserFilesButtonClicked(object sender, EventArgs e)
    {
        MainViewModel.LoadUserFilesCommand.Execute(0);
    }

    private void OnSyncUserFilesButtonClicked(object? sender, EventArgs e)
    {
        MainViewModel.SyncUserFilesCommand.Execute(0);
    }

    private void OnReloadUserFilesButtonClicked(object? sender, EventArgs e)
    {
        MainViewModel.ReloadUserFilesCommand.Execute(0);
    }

    /// <summary>Writes the documentation workbook of the connected folder's memories, off the UI thread.</summary>
    private void OnGenerateDocumentationClicked(object sender, EventArgs e)
    {
        _ = Task.Run(new DocumentGenerator().GenerateDocument);
    }

    /// <summary>
    /// The in-memory flags are updated first, then the same checked states are saved, so memory and
    /// stored values match.
    /// </summary>
    private void backupRadiobutton1_Checked(object sender, CheckedChangedEventArgs e)
    {
        RepeatButtonConfig();
        MainViewModel.SaveDefault("Mas_desty", backupUserFiles1.IsChecked);
        MainViewModel.SaveDefault("bypass_desty", loadUserFiles1.IsChecked);
        // Saving a radio choice also clears "c_path2" to an empty string.
        MainViewModel.SaveDefault("c_path2", "");
    }

    /// <summary>
    /// Copies the radio button states into the view model flags.
    /// </summary>
    private void RepeatButtonConfig()
    {
        MainViewModel.MasterIsTrue = backupUserFiles1.IsChecked;
        MainViewModel.BypassIsTrue = loadUserFiles1.IsChecked;
    }

    /// <summary>The template of the home page's tiles.</summary>
    public DataTemplate TileTemplate => new(() => new db { root = this }.LoadDataTemplate());

    // A tile under the pointer is lit up.
    private void OnPointerEntered(object sender, PointerEventArgs e) => ((VisualElement)sender).Opacity = 0.8;
    private void OnPointerExited(object sender, PointerEventArgs e) => ((VisualElement)sender).Opacity = 1;
    private void OnPointerMoved(object sender, PointerEventArgs e) => OnPointerEntered(sender, e);

    private sealed partial class db
    {
        internal HomePage root;

        /// <summary>
        /// Builds one home screen tile: a clickable bordered card with a faded image,
        /// a bold title, a divider line and a description.
        /// </summary>
        internal object LoadDataTemplate()
        {
            bool clipToBounds = DeviceInfo.Platform == DevicePlatform.MacCatalyst;

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.GhostWhite });

            var tileGrid = new Grid
            {
                Padding = new Thickness(0),
                HeightRequest = 180,
                WidthRequest = 180,
                IsClippedToBounds = clipToBounds,
            };
            tileGrid.Resources.Add(labelStyle);

            var tileBorder = new Border
            {
                HeightRequest = 180,
                WidthRequest = 180,
            };
            tileBorder.SetDynamicResource(VisualElement.StyleProperty, "ClickBorder");
            tileBorder.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);

            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(RcRotatorItem.NavigateCommand));
            tileBorder.GestureRecognizers.Add(tapRecognizer);

            var pointerRecognizer = new PointerGestureRecognizer();
            pointerRecognizer.PointerEntered += root.OnPointerEntered;
            pointerRecognizer.PointerExited += root.OnPointerExited;
            pointerRecognizer.PointerMoved += root.OnPointerMoved;
            tileBorder.GestureRecognizers.Add(pointerRecognizer);

            var contentGrid = new Grid
            {
                WidthRequest = 174,
                HeightRequest = 174,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsClippedToBounds = clipToBounds,
            };

            var image = new Image
            {
                WidthRequest = 180,
                HeightRequest = 180,
                HorizontalOptions = LayoutOptions.Center,
                Opacity = 0.4,
                TranslationX = 30,
                TranslationY = 70,
            };
            image.SetBinding(Image.SourceProperty, nameof(RcRotatorItem.Image));

            var imageBorder = new Border
            {
                StrokeThickness = 0,
                Margin = new Thickness(3),
                Content = image,
            };
            contentGrid.Children.Add(imageBorder);

            var textStack = new StackLayout
            {
                Padding = new Thickness(12),
            };

            var titleLabel = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
            };
            titleLabel.SetBinding(Label.TextProperty, nameof(RcRotatorItem.Title));
            textStack.Children.Add(titleLabel);

            var divider = new BoxView
            {
                Color = Colors.GhostWhite,
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Fill,
            };
            textStack.Children.Add(divider);

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, nameof(RcRotatorItem.Description));
            textStack.Children.Add(descriptionLabel);

            contentGrid.Children.Add(textStack);
            tileBorder.Content = contentGrid;
            tileGrid.Children.Add(tileBorder);

            return tileGrid;
        }
    }
}
