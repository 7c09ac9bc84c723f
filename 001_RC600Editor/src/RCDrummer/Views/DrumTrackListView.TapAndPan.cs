using RC600_Editor.Behaviors;
using RC600_Editor.Classes;
using RC600_Editor.RCDrummer.Classes;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#if WINDOWS
using MicrosoftUI = Microsoft.UI;
using MicrosoftInput = Microsoft.UI.Input;
using Syncfusion.Maui.DataGrid;
#endif

namespace RC600_Editor.RCDrummer.Views;

public partial class DrumTrackListView : ContentView
{
#if ANDROID || WINDOWS
    bool _fromList;
#endif

#if ANDROID || WINDOWS
    const string cQueueRockOn = "RockOn";
    const string cQueueRockOnDr = "RockOnDr";
    const string cQueueArpe = "Arpe";
    const string cQueueInternationalPop = "InternationalPop";
    const string cQueueJazz = "Jazz";
    const string cQueueR_BAndRap = "R&BAndRap";
    const string cQueueComedy = "Comedy";
    const string cQueueTransport = "Transport";
    const string cQueueLatin = "Latin";

    bool _showInfo = true;
    const double _showInfoWitdh = 43;
    double _oldShowInfoWitdh;
    double _showInfoXY;
    double _showInfoEndX = _showInfoWitdh;

    bool _showListTrackUpDown = true;
    const double _showListTrackUpDownWitdh = 43;
    double _oldShowListTrackUpDownWitdh;
    double _showListTrackUpDownXY;
    double _showListTrackUpDownEndX = _showListTrackUpDownWitdh;
#endif

    DrumsViewModel VwModel { get; set; }

    public DrumTracksViewModel VwListModel { get; set; }

    public BindingProperty MasterBindingProperty { get; set; } = new();

    async void ListView_ItemTapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        var item = (RcRhythmTrack)((Border)sender).Parent.BindingContext;

        if (App.Client.CurrentLoadSetting == null 
            || string.IsNullOrEmpty(App.Client.CurrentLoadSetting.FilePath))
            return;

        if (File.Exists(App.Client.CurrentLoadSetting.FilePath) == false)
            App.Client.CurrentLoadSetting.SaveData(true, true, true, true);

        if (File.Exists(App.Client.CurrentLoadSetting.FilePath))
        {
            string url = $"{nameof(RcRhythmTrack)}={item.Title}";
            string url2 = $"{nameof(VoiceViewModel.CallingViewModelPropertyName)}={nameof(DrumsViewModel.TempRItemComDrum)}";
            App.Client.PlayScore("RcRhythmTrack", url, url2);
        }
    }

#if ANDROID || WINDOWS
    async public Task SelectedItem(RcRhythmTrack item)
    {
        if (string.IsNullOrEmpty(item.RhythmId))
        {
            IsSelected = false;
            return;
        }

        if (App.Client.CurrentLoadSetting == null 
            || string.IsNullOrEmpty(App.Client.CurrentLoadSetting.FilePath))
            return;

        if (File.Exists(App.Client.CurrentLoadSetting.FilePath) == false)
            App.Client.CurrentLoadSetting.SaveData(true, true, true, true);

        if (File.Exists(App.Client.CurrentLoadSetting.FilePath))
        {
            string url = $"{nameof(RcRhythmTrack)}={item.Title}";
            string url2 = $"{nameof(VoiceViewModel.CallingViewModelPropertyName)}={nameof(DrumsViewModel.TempRItemComDrum)}";
            App.Client.PlayScore("RcRhythmTrack", url, url2);

            VwModel.RefreshPadEdit(item);
            VwModel.StartRhythmDrum(App.Client.CurrentUserSetting, nameof(ManagerDatas.RcRhythmTrackList));
        }
    }
#endif

#if ANDROID || WINDOWS
    void OnPanChanged(object sender, PanUpdatedEventArgs e)
    {
        if (_showListTrackUpDown == false)
            return;

        DrumsViewModel drumsViewModel = App.Container.GetInstance<DrumsViewModel>();

        switch (e.StatusType)
        {
            case GestureStatus.Started:
                // Store initial model position for panning
                _showListTrackUpDownXY = _showListTrackUpDownEndX;
                break;

                // Return to original position if incomplete pan
            case GestureStatus.Canceled:
                _ = AnimateFuncPosition(_showListTrackUpDown, true);
                break;

                // Handle panning here
            case GestureStatus.Running:
                _showListTrackUpDownEndX = _showListTrackUpDownXY + e.TotalY;
                _showListTrackUpDownEndX = Math.Clamp(_showListTrackUpDownEndX, 0, _showListTrackUpDownWitdh);
                break;

                // Determine if user panned far enough to show/hide the track list
            case GestureStatus.Completed:
                double showTr = _showListTrackUpDownEndX - (_showListTrackUpDownWitdh / 2);
                bool isHmdUpDown = showTr < 0;
                _ = AnimateFuncPosition(isHmdUpDown, true);

                if (drumsViewModel.AnimationNeeded == false)
                    PackClickUpDown(isHmdUpDown);

                break;
        }
    }

    void PackClickUpDown(bool newPosView)
    {
        DrumsViewModel drumsViewModel = App.Container.GetInstance<DrumsViewModel>();

        if (drumsViewModel.AnimationNeeded == false)
        {
            _ = DrumItemDataUpDown(newPosView);
        }
        else
        {
            _ = AnimateFuncPosition(newPosView, true);
            _ = DrumItemDataUpDown(false);
        }
    }

    async Task AnimateFuncPosition(bool newPosView, bool isAnim)
    {
        if (_showListTrackUpDown == newPosView && isAnim == false)
            return;

        if (_showListTrackUpDownEndX < 0 || _showListTrackUpDownEndX > _showListTrackUpDownWitdh)
            return;

        if (_showListTrackUpDown == false)
        {
            _oldShowListTrackUpDownWitdh = _oldShowListTrackUpDownWitdh == 0 ? _showListTrackUpDownEndX : _oldShowListTrackUpDownWitdh;
        }

        _showListTrackUpDown = !_showListTrackUpDown;
        ShowListTrackUpDown.ImageSource = _showListTrackUpDown == true ? "up.png" : "down.png";

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // Yield before starting any new animation to ensure 
            // any preceding animation is canceled and its tasks completed
            await Task.Yield();

            if (_showListTrackUpDown == false)
            {
                drumOutLayListView.Padding.SetValues(new Thickness(0));
                return;
            }

            // Animation
            if (isAnim)
            {
                for (int i = 0; i < 100; i++)
                {
                    await Task.Delay(4);
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await Task.Yield();
                    });
                }
                await Task.Yield();
            }

            BasicGrid.Focus();

            if (_showListTrackUpDown == true)
            {
                await Task.Yield();
            }

            await Task.Yield();
        });
    }

    async Task DrumItemDataUpDown(bool isViewDrumsItems)
    {
        DrumsViewModel drumsViewModel = App.Container.GetInstance<DrumsViewModel>();

        if (_showListTrackUpDown == true)
            drumOutLayListView.Padding = new Thickness(0, 0, 0, 0);

        int num = 100;

        for (int i = 0; i < num; i++)
        {
            System.Threading.Thread.Sleep(3);
            double padTop = 0;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Task.Yield();

                if (_showListTrackUpDown == true)
                {
                    padTop = (double)(num - i) / (double)num;
                }
                else
                {
                    padTop = (double)i / (double)num;
                }

                var tmp = (10m * (decimal)padTop);
                drumOutLayListView.Padding = new Thickness(0, (double)tmp, 0, 0);

                await Task.Yield();
            });
            
            await Task.Yield();
        }

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Task.Yield();

            if (_showListTrackUpDown == false)
            {
                drumOutLayListView.Padding.SetValues(new Thickness(0));
            }
            else
            {
                PackScrollType("Down");
                RcRhythmTrackList.IsVisible = false;
            }

            drumsViewModel.AnimationNeeded = false;

            await Task.Yield();
        });
        
        await Task.Yield();
    }
#endif
}
