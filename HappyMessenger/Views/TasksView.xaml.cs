/*
 * Shows a page of tasks and sends the user on to adding, viewing, calendar and search actions. The
 * constructor fetches tasks through a new TaskController, passing the page itself, then wires the
 * button and list events. Child pages get this page, which implements IRefreshable; refresh simply
 * repeats the fetch. When the binding context becomes a CommonViewModel, its List is handed to a
 * TaskController to listen to.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.ViewModels;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TasksView : ContentPage, IRefreshable
    {
        public TasksView()
        {
            InitializeComponent();
            loadTasks();
            // Runs after InitializeComponent, which creates the named controls these handlers
            // attach to.
            bindEvents();
        }

        private void bindEvents()
        {
            add.Clicked += Add_Clicked;
            taskSearch.Clicked += TaskSearch_Clicked;
            TasksListView.ItemTapped += TasksListView_ItemTapped;
            calendar.Clicked += Calendar_Clicked;
        }

        private void Add_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new AddTaskView(this));
        }

        private void TaskSearch_Clicked(object sender, EventArgs e)
        {
            toggleSearchBar();
        }

        private void TasksListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The chosen task reaches TaskDetailView through static fields set before
            // construction; a tapped item that is not a ListModel throws InvalidCastException.
            TaskDetailView._taskID = ((ListModel)e.Item).ID;
            TaskDetailView._tab = "add";
            Navigation.PushAsync(new TaskDetailView(this));
        }

        private void Calendar_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TaskCalendarView());
        }

        private void loadTasks()
        {
            TaskController taskController = new TaskController();
            taskController.GetTasks(this);
        }

        /// <summary>
        /// Hiding awaits scale then fade (100 ms each) before collapsing; showing sets IsVisible
        /// first so the animation is seen.
        /// </summary>
        private async void toggleSearchBar()
        {
            if (searchBarPanel.IsVisible)
            {
                await searchBarPanel.ScaleTo(0, 100);
                await searchBarPanel.FadeTo(0, 100);

                searchBarPanel.IsVisible = false;
                searchBar.Text = string.Empty;
            }
            else
            {
                searchBarPanel.IsVisible = true;
                await searchBarPanel.ScaleTo(1, 100);
                await searchBarPanel.FadeTo(1, 100);
            }
        }

        public void refresh()
        {
            loadTasks();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding context type starts no listening.
            if (BindingContext is CommonViewModel viewModel)
                new TaskController().listenTasks(viewModel.List);
        }
    }
}
