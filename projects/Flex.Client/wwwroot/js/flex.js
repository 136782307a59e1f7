// The page functions the client calls as flex.*, in their plainest working form: the grid, tooltip,
// image viewer, cropper and JSON editor libraries are not loaded, so plain DOM and CSS stand for them.
window.flex = (function () {
    function templateOf(el) {
        var id = el && el.getAttribute("data-template");
        return id ? document.getElementById(id) : el && el.nextElementSibling;
    }

    function place(popup, el) {
        var rect = el.getBoundingClientRect();
        popup.style.position = "fixed";
        popup.style.left = rect.left + "px";
        popup.style.top = rect.bottom + "px";
        popup.style.zIndex = 1070;
    }

    function showOnClick(el, popup) {
        if (!el || !popup || el.flexPopup) return;
        el.flexPopup = popup;
        el.addEventListener("click", function (e) {
            e.stopPropagation();
            var open = popup.style.display === "block";
            popup.style.display = open ? "none" : "block";
            if (!open) { popup.classList.add("show"); place(popup, el); }
        });
        document.addEventListener("click", function (e) {
            if (!popup.contains(e.target)) popup.style.display = "none";
        });
    }

    function streamOf(video) { return video && video.srcObject; }

    return {
        consolelog: {
            log: function (message) {
                try {
                    var entry = JSON.parse(message);
                    var level = (entry.logLevel || "information").toLowerCase();
                    var write = level === "error" || level === "critical" ? console.error
                        : level === "warning" ? console.warn : level === "debug" || level === "trace" ? console.debug : console.info;
                    write.call(console, "[" + entry.category + "]", entry.payload, entry.exception || "");
                } catch (e) {
                    console.log(message);
                }
            }
        },
        bootstrap: {
            collapse: function (el, action) {
                if (!el) return;
                if (action === "show") el.classList.add("show");
                else if (action === "hide") el.classList.remove("show");
                else el.classList.toggle("show");
            },
            toggle: function (el) { if (el) el.classList.toggle("show"); }
        },
        tippy: {
            byTemplate: function (el) { showOnClick(el, templateOf(el)); },
            byElement: function (el) { showOnClick(el, el && el.nextElementSibling); },
            hide: function (el) { var popup = el && (el.flexPopup || templateOf(el)); if (popup) popup.style.display = "none"; }
        },
        // The widgets lay themselves out in the page's flex rows, so the grid has nothing to do.
        muuri: {
            init: function () { },
            refreshLayout: function () { },
            refreshItemLayout: function () { }
        },
        ivViewer: {
            create: function (el) { if (el) el.style.overflow = "auto"; },
            load: function (el, src) {
                if (!el) return;
                var img = el.querySelector("img.flex-viewer") || document.createElement("img");
                img.className = "flex-viewer";
                img.style.maxWidth = "100%";
                img.src = src;
                el.appendChild(img);
            },
            destroy: function (el) { var img = el && el.querySelector("img.flex-viewer"); if (img) img.remove(); },
            resetZoom: function (el) { if (el) el.scrollTop = el.scrollLeft = 0; },
            refresh: function () { }
        },
        jsoneditor: {
            createByElementId: function (el, id, json) {
                var target = document.getElementById(id) || el;
                if (!target) return;
                var text = document.createElement("textarea");
                text.className = "form-control";
                text.rows = 12;
                try { text.value = JSON.stringify(JSON.parse(json), null, 2); } catch (e) { text.value = json || ""; }
                target.innerHTML = "";
                target.appendChild(text);
            }
        },
        // The DevExpress dashboard and report viewers are not available: the element says so.
        dataviz: {
            init: function (el) { if (el) el.textContent = "The dashboard designer is not available on this server."; },
            dispose: function (el) { if (el) el.textContent = ""; }
        },
        reports: {
            initViewer: function (el) { if (el) el.textContent = "The report viewer is not available on this server."; },
            initDesigner: function (el) { if (el) el.textContent = "The report designer is not available on this server."; },
            changeReport: function () { },
            dispose: function (el) { if (el) el.textContent = ""; }
        },
        userMedia: {
            getVideoDevices: async function () {
                if (!navigator.mediaDevices) return [];
                var devices = await navigator.mediaDevices.enumerateDevices();
                return devices.filter(function (d) { return d.kind === "videoinput"; })
                    .map(function (d) { return { deviceId: d.deviceId, label: d.label }; });
            },
            startVideo: async function (video, deviceId) {
                var constraints = { video: deviceId ? { deviceId: { exact: deviceId } } : true };
                video.srcObject = await navigator.mediaDevices.getUserMedia(constraints);
                await video.play();
            },
            stopVideo: function (video) {
                var stream = streamOf(video);
                if (stream) stream.getTracks().forEach(function (t) { t.stop(); });
                if (video) video.srcObject = null;
            },
            takePhoto: function (video, canvas) {
                canvas.width = video.videoWidth;
                canvas.height = video.videoHeight;
                canvas.getContext("2d").drawImage(video, 0, 0, canvas.width, canvas.height);
                return canvas.toDataURL("image/jpeg");
            },
            pauseVideo: function (video) { if (!video) return false; video.pause(); return true; },
            resumeVideo: function (video) { if (!video) return false; video.play(); return true; },
            dispose: function (video) { window.flex.userMedia.stopVideo(video); }
        },
        // Without the cropper library the whole photo is taken.
        cropper: {
            show: function (img, url) { if (img) img.src = url; },
            close: function (img) { if (img) img.removeAttribute("src"); },
            savePhoto: function (img) {
                var canvas = document.createElement("canvas");
                canvas.width = img.naturalWidth;
                canvas.height = img.naturalHeight;
                canvas.getContext("2d").drawImage(img, 0, 0);
                return canvas.toDataURL("image/jpeg");
            }
        }
    };
})();
